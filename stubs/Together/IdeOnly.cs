// Stand-ins for IDE-only services (Borland.Together.*): reached only from inside the IDE, never by
// the command line. Each answers as a machine with no IDE would: null, or nothing done.
using System;
using Borland.SCI;

namespace Borland.Together.InternalAPI.IDEInterop
{
    public class IdeService
    {
        public static readonly IdeService Instance = new IdeService();
        public void OpenURLInInternalBrowser(string url) { }
        public void OpenDiagram(string fileName) { }
        public void SelectElementInCenter(SciObject element, int start, int end) { }
        public void OpenSourceFile(SciClassPart part) { }
    }
}

namespace Borland.Together.OpenAPI3.ServiceProvider
{
    public class ServiceProvider
    {
        public static readonly ServiceProvider Instance = new ServiceProvider();
        public object GetService(Type serviceType) { return null; }
    }
}

namespace Borland.Together.InternalAPI.QA
{
    public interface IQADocumentManager { void getDocument(string fileName); }
}

namespace Borland.Together.OpenAPI3.Model.Elements
{
    public class Element { }
    public class UniqueName { public string getMetaclass() { return null; } }
    public class Entity : Element
    {
        public UniqueName getUniqueName() { return null; }
        public object getPropertyValue(string name) { return null; }
    }
}

namespace Borland.Together.OpenAPI3.Model.Utils
{
    using Borland.Together.OpenAPI3.Model.Elements;
    public static class ModelSearchHelper
    {
        public static Entity GetEntity(Element element) { return null; }
        public static Entity FindParentByMetaclass(Entity entity, string metaclass, bool self) { return null; }
    }
}

namespace Borland.Together.OpenAPI3.SCI
{
    using Borland.Together.OpenAPI3.Model.Elements;
    public class SciHelper { public SciProject FindSciProject(Entity entity) { return null; } }
    public static class SciHelperAccess { public static SciHelper SciHelper { get { return null; } } }
}

namespace Borland.Together.OpenAPI3.IDECore.Project
{
    public interface IIdeProject { string Folder { get; } }
}

namespace Borland.Together.OpenAPI3.IDECore
{
    using Borland.Together.OpenAPI3.IDECore.Project;
    public class IdeProjectGroup { public IIdeProject GetProject(string name) { return null; } }
    public class IdeProjectManager
    {
        public IdeProjectGroup SupportedGroup { get { return null; } }
        public string GetLibrariesModelSupportFolderPath() { return null; }
    }
    public static class IdeCoreAccess { public static IdeProjectManager ProjectManager { get { return null; } } }
}

namespace Borland.Together.OpenAPI3.Config
{
    public enum PluginConfigDirectory { PER_USER }
    public class PluginConfigAccess
    {
        public static PluginConfigAccess getInstance() { return null; }
        public string getDirectory(PluginConfigDirectory kind) { return null; }
    }
}
