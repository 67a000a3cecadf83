// Stand-in for the IDE's code model implementation (Borland.SCI.Impl, Borland.SCI.Impl.Delphi,
// Borland.Studio.Delphi): keeps the model's projects and builds each project's units.
using System;
using System.Collections.Generic;
using System.IO;
using Borland.SCI;
using Borland.Studio.Delphi;
using Borland.Studio.ToolsAPI;

namespace Borland.SCI.Impl
{
    public class SciModelImpl : SciModel
    {
        private static readonly Dictionary<string, object> languageHelpers =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        private readonly List<SciProject> projects = new List<SciProject>();

        public static SciModelImpl Instance { get; private set; }

        public static void Init()
        {
            Instance = new SciModelImpl();
            SciModelAccess.Model = Instance;
        }

        internal static void RegisterLanguageHelper(string language, object helper)
        {
            languageHelpers[language] = helper;
        }

        internal static object GetLanguageHelper(string language)
        {
            object helper;
            return language != null && languageHelpers.TryGetValue(language, out helper) ? helper : null;
        }

        /// <summary>Builds the project's model: one namespace per source file, read through the
        /// IDE's file service and made active by the project's parse manager.</summary>
        public SciProject AddProject(VFS.PlatformProject platformProject)
        {
            SciProject project = new SciProject(platformProject);
            DelphiProjectSymbolManager manager =
                platformProject.GetService(typeof(IProjectParseManager)) as DelphiProjectSymbolManager;
            if (manager != null)
            {
                string projectFolder = Path.GetDirectoryName(Path.GetFullPath(platformProject.FullName));
                SourceFiles files = new SourceFiles(Intialize.FileService);
                HashSet<string> done = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (VFS.PlatformFile platformFile in platformProject.Files)
                {
                    string path = platformFile.FullName;
                    if (!platformFile.IsSource || !File.Exists(path) || !done.Add(path))
                        continue;
                    SciFile file;
                    List<SourceLine> lines = manager.ReadActiveSource(path, projectFolder, files, out file);
                    project.RootNamespace.namespaces.Add(UnitScanner.Scan(project, file, lines));
                }
            }
            projects.Add(project);
            return project;
        }

        public void RemoveProject(VFS.PlatformProject platformProject)
        {
            projects.RemoveAll(p => p.PlatformProject == platformProject);
        }

        public override IEnumerable<SciProject> Projects()
        {
            return projects.ToArray();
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
        /// <summary>Registers the Delphi language helper.</summary>
        public static void Init()
        {
            SciModelImpl.RegisterLanguageHelper("delphi", new SciDelphiHelper());
        }
    }
}

namespace Borland.Studio.Delphi
{
    public static class Intialize
    {
        /// <summary>The IDE's file service, through which the model reads source files.</summary>
        internal static IOTAVirtualFileService FileService { get; private set; }

        /// <summary>Takes the services that the IDE has registered.</summary>
        public static void IDERegister()
        {
            FileService = BorlandIDE.GetService(typeof(IOTAVirtualFileService)) as IOTAVirtualFileService;
        }
    }
}
