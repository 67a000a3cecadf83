// Stand-in for the IDE's code model implementation (Borland.SCI.Impl, Borland.SCI.Impl.Delphi,
// Borland.Studio.Delphi): builds the model of a project's units.
using System;
using System.Collections.Generic;
using Borland.SCI;
using Borland.Studio.ToolsAPI;

namespace Borland.SCI
{
    public class SciProject
    {
        public SciProject(VFS.PlatformProject platformProject)
        {
            PlatformProject = platformProject;
            RootNamespace = new SciNamespace();
        }

        public VFS.PlatformProject PlatformProject { get; private set; }
        public string Name { get { return PlatformProject.Name; } }
        public string Language { get { return PlatformProject.Language; } }
        public SciNamespace RootNamespace { get; private set; }

        public SciClass FindClass(string qualifiedName, bool deep)
        {
            throw new NotImplementedException();
        }

        public object GetLanguageHelper()
        {
            throw new NotImplementedException();
        }
    }
}

namespace Borland.SCI.Impl
{
    public class SciModelImpl : SciModel
    {
        public static SciModelImpl Instance { get; private set; }

        public static void Init()
        {
            Instance = new SciModelImpl();
            SciModelAccess.Model = Instance;
        }

        public SciProject AddProject(VFS.PlatformProject platformProject)
        {
            throw new NotImplementedException();
        }

        public void RemoveProject(VFS.PlatformProject platformProject)
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<SciProject> Projects()
        {
            throw new NotImplementedException();
        }

        public override void FireChangeEvent()
        {
        }
    }
}

namespace Borland.SCI.Impl.Delphi
{
    public static class Delphi
    {
        public static void Init()
        {
        }
    }
}

namespace Borland.Studio.Delphi
{
    public static class Intialize
    {
        public static void IDERegister()
        {
        }
    }

    public interface IProjectParseManager { }

    public class CompilerFactory { }

    public class DelphiProjectSymbolManager : IProjectParseManager
    {
        public DelphiProjectSymbolManager(IOTAProject project, CompilerFactory factory)
        {
        }
    }
}
