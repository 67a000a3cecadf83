// Stand-in for the IDE's Tools API (namespace Borland.Studio.ToolsAPI): the service registry that
// the program fills with its fake IDE services, and the interfaces those services and the project
// classes implement.
using System;
using System.ComponentModel.Design;

namespace Borland.Studio.ToolsAPI
{
    /// <summary>The IDE's service registry; the model stand-in looks its services up here.</summary>
    public static class BorlandIDE
    {
        public static IServiceContainer Services;

        public static void AddService(Type serviceType, object service)
        {
            Services.AddService(serviceType, service);
        }

        public static object GetService(Type serviceType)
        {
            return Services == null ? null : Services.GetService(serviceType);
        }
    }

    public interface IOTAModuleHandlerGauntletMember { }
    public interface IOTAModuleHandlerGauntletService { }
    public interface IOTAModuleServices { }
    public interface IOTATimerServices { }
    public interface IOTAProject { }
    public interface IOTAProjectGroup { }

    /// <summary>Gives the text of a file the IDE knows, or null.</summary>
    public interface IOTAVirtualFileService
    {
        string GetFileText(string fileName);
    }

    public interface IOTABuildConfiguration
    {
        string Name { get; }
        string GetValue(string name);
    }

    public enum OTATypeKind { otaTkString }

    public interface IOTAOptionNames
    {
        int Count { get; }
        string GetName(int index);
        OTATypeKind GetType(int index);
    }

    public interface IOTAOptions
    {
        void EditOptions();
        object GetOptionValue(string ValueName);
        void SetOptionValue(string ValueName, object Value);
        IOTAOptionNames OptionNames { get; }
    }

    public interface IOTAProjectOptions
    {
        string TargetName { get; }
        IOTAProjectOptionsConfigurations Configurations { get; }
        bool ModifiedState { get; set; }
    }

    public interface IOTAProjectOptionsConfigurations
    {
        int ConfigurationCount { get; }
        IOTABuildConfiguration GetConfiguration(int Index);
        IOTABuildConfiguration ActiveConfiguration { get; set; }
        string CurrentConfiguration { get; }
        IOTABuildConfiguration BaseConfiguration { get; }
        IOTABuildConfiguration AddConfiguration(string Name, IOTABuildConfiguration Parent);
        void RemoveConfiguration(string Name);
    }
}
