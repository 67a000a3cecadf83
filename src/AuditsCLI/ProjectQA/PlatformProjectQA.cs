/*
 * Stands in for a project and its files, as seen through the modeling layer's file-system
 * abstraction and the tools interfaces it consumes, answering from files on disk and from fixed
 * values. PlatformProjectQA keeps a list of PlatformFileQA entries, added one at a time through
 * addDCCReference, and answers enumerations, lookups and name queries from that list. Option
 * queries such as Defines or UnitSearchPath read the single OTABuildConfiguration supplied through
 * SetConfiguration or AddConfiguration, so a configuration must be set before they are read. Each
 * PlatformFileQA loads its text from disk on demand and holds it only through a weak reference.
 * FakeVirtualFileService serves file text through QAProjectHost.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using VFS;

using Borland.Studio.ToolsAPI;

using System.Collections;
using Borland.Studio.Delphi;

namespace Branetec.Modeling.AuditsCLI.ProjectQA
{
    /// <summary>
    /// A read-only view of one file on disk: the setters, Remove and Move change nothing, and Move
    /// always reports false.
    /// </summary>
    public class PlatformFileQA : PlatformFile
    {
        private PlatformProjectQA parentProject;
        private string fullPath;

        public PlatformFileQA(PlatformProjectQA parentProject, string fullPath)
        {
            this.parentProject = parentProject;
            this.fullPath = fullPath;
        }

        /// <summary>
        /// Caches the file text weakly, so the garbage collector may drop it between reads and the
        /// next Text read then loads the file again; the initial null target makes the first read
        /// go to disk.
        /// </summary>
        private WeakReference textRef = new WeakReference(null);

        public string Text
        {
            get
            {
                // The target is copied to a local once, so a collection between the null check and
                // the return cannot turn the result into null.
                string text = (string)textRef.Target;
                if (text == null)
                {
                    // Encoding.Default, the system ANSI code page, is used when the file has no
                    // byte order mark; a missing or unreadable file throws here, on any read that
                    // finds the cache empty.
                    text = File.ReadAllText(fullPath, System.Text.Encoding.Default);
                    textRef.Target = text;
                }

                return text;
            }
            // Assigned text is discarded, so Text only ever comes from the file.
            set
            {
            }
        }

        public void Remove()
        {
        }

        public bool Move(string newPath)
        {
            return false;
        }

        public bool IsSource
        {
            get
            {
                // The extension is compared lower-cased, so "Unit1.PAS" counts as source; a path
                // with no extension gives an empty string and false.
                switch ((new FileInfo(fullPath)).Extension.ToLowerInvariant())
                {
                    case ".cpp":
                    case ".h":
                    case ".pas":
                    case ".dpr":
                        return true;
                }
                return false;
            }
        }


        public long TimeStamp 
        {
            get { return -3L; }
        }

        public bool SingleByteEncoding
        {
            get { return false; }
        }


        public VFS.PlatformProject Project
        {
            get { return parentProject; }
        }

        public VFS.EntityKind Kind
        {
            get { return EntityKind.EK_FILE; }
        }

        public string Name
        {
            get
            {
                // FileInfo.Name is the last path segment with its extension, e.g.
                // "C:\src\Unit1.pas" gives "Unit1.pas".
                return new FileInfo(fullPath).Name;
            }
            set { }
        }

        public VFS.PlatformEntity Parent
        {
            get { return null; }
        }

        public string FullName
        {
            get { return fullPath; }
        }

        public string OldContent
        {
            get { return null; }
        }
    }

    /// <summary>
    /// The project object handed to the analysis. It implements the project abstraction and the
    /// tools option interfaces itself, so Configurations hands back this same object.
    /// </summary>
    public class PlatformProjectQA : PlatformProject, IOTAProjectOptions, IOTAOptions, IOTAProjectOptionsConfigurations
    {
        private List<PlatformFileQA> files;
        private string fullPath;
        private string folder;
        /// <summary>
        /// Created over iotaProject; GetService returns it for the parse manager service.
        /// </summary>
        private DelphiProjectSymbolManager projectParseManager;
        private FakeIOTAProject iotaProject;
        /// <summary>
        /// The only build configuration. It is null until SetConfiguration or AddConfiguration
        /// assigns it, and every configuration query returns it.
        /// </summary>
        private OTABuildConfiguration baseBuildConfiguration;
        
        public PlatformProjectQA(string projectPath)
        {
            FileInfo fileInfo = new FileInfo(projectPath);
            this.fullPath = projectPath;
            // FileInfo resolves a relative projectPath against the current directory, so Folder
            // holds an absolute path.
            this.folder = fileInfo.Directory.FullName;
            this.files = new List<PlatformFileQA>();
            // The tools project wrapper is built first because the parse manager is constructed
            // over it and reaches this object through it.
            this.iotaProject = new FakeIOTAProject(this);
            this.projectParseManager = new DelphiProjectSymbolManager(iotaProject, new CompilerFactory());
        }

        /// <summary>
        /// Appends without checking for duplicates or existence. A path added twice is counted
        /// twice by FileCount and appears twice in the enumerations, and GetPlatformFile returns
        /// the first entry.
        /// </summary>
        public bool addDCCReference(string path)
        {
            files.Add(new PlatformFileQA(this, path));
            return true;
        }

        internal void SetConfiguration(OTABuildConfiguration c)
        {
            baseBuildConfiguration = c;
        }

        internal IOTAProject IOTAProject
        {
            get
            {
                return iotaProject;
            }
        }

        public List<PlatformFileQA> FilesAsList
        {
            get { return files; }
        }

        /// <summary>
        /// The folder that holds the project file.
        /// </summary>
        public string Folder
        {
            get { return folder; }
        }

        /// <summary>
        /// Splits a semicolon-separated property of the base configuration, e.g. "DEBUG;TRACE"
        /// gives {"DEBUG", "TRACE"}. Empty segments such as the middle one in "A;;B" are kept, and
        /// a missing property gives an empty array. A configuration must be set first, since
        /// baseBuildConfiguration is dereferenced without a check.
        /// </summary>
        private string[] propertyAsArray(string key)
        {
            string s = baseBuildConfiguration.GetValue(key);
            if (s != null)
            {
                return s.Split(";".ToCharArray());
            }
            else
            {
                return new string[0];
            }
        }

        public string[] Defines
        {
            get { return propertyAsArray("Defines"); }
        }

        public string[] Includes
        {
            get { return propertyAsArray("IncludePath"); }
        }

        public string[] UnitAliases
        {
            get { return propertyAsArray("DCC_UnitAlias"); }
        }

        public string[] UnitSearchPath
        {
            get { return propertyAsArray("DCC_UnitSearchPath"); }
        }

        public string CmdLine
        {
            get { return string.Empty; }
        }

        public VFS.PlatformFile CreateFile(string fullPathWithoutExtension)
        {
            return null;
        }

        public VFS.PlatformFile CreateFile(string fullPath, string content)
        {
            return null;
        }

        public VFS.PlatformFile CreateFile(string fullPath, string content, bool createAsUnit)
        {
            return null;
        }

        public ICollection<VFS.PlatformReference> References
        {
            get { return new VFS.PlatformReference[0]; }
        }

        public string DefaultNamespace
        {
            get { return string.Empty; }
        }

        public void AddEntityListener(EntityListener listener)
        {
        }

        public void RemoveEntityListener(EntityListener listener)
        {
        }

        public string Language
        {
            get { return "delphi"; }
        }

        public string[] DefaultImports
        {
            get { return new string[0]; }
        }

        #region Fake IDE Integration

        /// <summary>
        /// Only "IsDelphiDotNet" is answered, with "False" from bool.ToString; every other name
        /// gives an empty string.
        /// </summary>
        public string GetIDEOption(string name)
        {
            switch (name)
            {

                case "IsDelphiDotNet":
                    return false.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Matches on the simple type name only, so an interface named IProjectParseManager in any
        /// namespace receives the parse manager; every other service gives null.
        /// </summary>
        public object GetService(System.Type serviceType)
        {
            switch (serviceType.Name)
            {
                case "IProjectParseManager":
                    return projectParseManager;
            }
            return null;
        }


        public Stream GetReadStream()
        {
            return null;
        }

        public Stream GetWriteStream()
        {
            return null;
        }

        public int FileCount
        {
            get { return this.files.Count; }
        }
        
        public IEnumerable AllFileNames
        {
            // Maps each file to its full path in insertion order; the array is a snapshot, so
            // files added later are not in it.
            get { return Array.ConvertAll<PlatformFileQA, string>(this.files.ToArray(), fi => fi.FullName); }
        }

        public IEnumerable AllPlatformFiles
        {
            // Hands out a copy of the list, so callers can enumerate while files are still being
            // added.
            get { return this.files.ToArray(); }
        }
        
        public IEnumerable Files
        {
            get { return this.files.ToArray(); }
        }


        public VFS.PlatformFile GetPlatformFile(string path)
        {
            // Compares the stored path text case-insensitively without normalizing it:
            // "C:\A\b.pas" matches "c:\a\B.PAS", but a relative or differently separated spelling
            // of the same file does not. Returns null when nothing matches.
            return files.Find(pf => string.Compare(path, pf.FullName, true) == 0);
        }

        public bool Contains(string path)
        {
            return GetPlatformFile(path) != null;
        }

        public VFS.PlatformFile GetExternalFile(string path)
        {
            return null;
        }

        #endregion

        #region PlatformEntity Members

        public VFS.PlatformProject Project
        {
            get { return null; }
        }

        public VFS.EntityKind Kind
        {
            get { return EntityKind.EK_PROJECT; }
        }

        /// <summary>
        /// Strips the directory and the last extension: "C:\p\App.dproj" gives "App", "a.b.dproj"
        /// gives "a.b", a name whose only dot is its first character stays whole, and a null or
        /// empty path gives an empty string.
        /// </summary>
        public string Name
        {
            get
            {
                string name = fullPath;
                if (name == null || name.Length == 0)
                    return string.Empty;

                name = new FileInfo(name).Name;
                if (name.LastIndexOf('.') <= 0)
                    return name;

                return name.Substring(0, name.LastIndexOf('.'));
            }
            set { }
        }

        public VFS.PlatformEntity Parent
        {
            get { return null; }
        }

        public string FullName
        {
            get { return fullPath; }
        }

        public string OldContent
        {
            get { return null; }
        }

        #endregion

        #region IOTAProjectOptions Members

        string IOTAProjectOptions.TargetName
        {
            get { return null; }
        }

        IOTAProjectOptionsConfigurations IOTAProjectOptions.Configurations
        {
            get { return this; }
        }

        #endregion

        #region IOTAOptions Members

        void IOTAOptions.EditOptions()
        {

        }

        object IOTAOptions.GetOptionValue(string ValueName)
        {
            return null;
        }

        void IOTAOptions.SetOptionValue(string ValueName, object Value)
        {

        }

        IOTAOptionNames IOTAOptions.OptionNames
        {
            get
            {
                // The adapter wraps an empty array, so callers see a Count of 0 and no names.
                return new IOTAOptionNamesAdapter(new string[] { });
            }
        }

        /// <summary>
        /// Exposes a string array as IOTAOptionNames; every entry reports the string type kind.
        /// </summary>
        private class IOTAOptionNamesAdapter : IOTAOptionNames
        {
            string[] names;

            internal IOTAOptionNamesAdapter(string[] names)
            {
                this.names = names;
            }

            int IOTAOptionNames.Count
            {
                get { return names.Length; }
            }

            string IOTAOptionNames.GetName(int index)
            {
                // An index outside the array throws IndexOutOfRangeException.
                return names[index];
            }

            OTATypeKind IOTAOptionNames.GetType(int index)
            {
                return OTATypeKind.otaTkString;
            }
        }
        #endregion

        #region IOTAProjectOptionsConfigurations Members

        public string GetProjectOptionValue(string optionName)
        {
            return null;
        }

        public void SetProjectOptions(string[][] nameValuePairs)
        {
            
        }

        public bool NotifyRename(string filename, string namespaceName, string oldName,
                                 string newName, string symbolKind, string typeName,
                                 string parentClass, string paramSig, string returnSig)
        {
            return false;
        }

        /// <summary>
        /// Reports one configuration even while baseBuildConfiguration is still null;
        /// GetConfiguration ignores Index and returns that same configuration for any value.
        /// </summary>
        int IOTAProjectOptionsConfigurations.ConfigurationCount
        {
            get { return 1; }
        }

        Borland.Studio.ToolsAPI.IOTABuildConfiguration IOTAProjectOptionsConfigurations.GetConfiguration(int Index)
        {
            return this.baseBuildConfiguration;
        }

        Borland.Studio.ToolsAPI.IOTABuildConfiguration IOTAProjectOptionsConfigurations.ActiveConfiguration
        {
            get { return this.baseBuildConfiguration; }
            // The assigned value is ignored; only SetConfiguration and AddConfiguration change the
            // configuration.
            set {}
        }

        string IOTAProjectOptionsConfigurations.CurrentConfiguration
        {
            get 
            {
                // Gives an empty string rather than null before a configuration is set.
                if (baseBuildConfiguration != null)
                    return baseBuildConfiguration.Name;
                else
                    return "";
            }
        }

        Borland.Studio.ToolsAPI.IOTABuildConfiguration IOTAProjectOptionsConfigurations.BaseConfiguration
        {
            get { return this.baseBuildConfiguration; }
        }

        /// <summary>
        /// Ignores Name and replaces the one configuration with Parent. Parent must be an
        /// OTABuildConfiguration, because any other implementation fails the cast with
        /// InvalidCastException; a null Parent clears the configuration.
        /// </summary>
        Borland.Studio.ToolsAPI.IOTABuildConfiguration IOTAProjectOptionsConfigurations.AddConfiguration(string Name, Borland.Studio.ToolsAPI.IOTABuildConfiguration Parent)
        {
            return baseBuildConfiguration = (OTABuildConfiguration)Parent;
        }

        void IOTAProjectOptionsConfigurations.RemoveConfiguration(string Name)
        {
        }
        #endregion

        #region IOTAProjectOptions Members

        bool IOTAProjectOptions.ModifiedState
        {
            get
            {
                return false;
            }
            set
            {
              
            }
        }

        #endregion
    }

    /// <summary>
    /// Accepts handlers without keeping them: AddMember always returns index 0, and RemoveMember
    /// does nothing.
    /// </summary>
    class FakeModuleHandlerGauntletService : IOTAModuleHandlerGauntletService
    {
        public int AddMember(IOTAModuleHandlerGauntletMember handler, int priority)
        {
            return 0;
        }

        public void RemoveMember(int index)
        {
        }
    }

    /// <summary>
    /// One build configuration of a loaded project: the final value of each of the project's
    /// evaluated properties, by name.
    /// </summary>
    class OTABuildConfiguration : IOTABuildConfiguration
    {
        private string name;
        /// <summary>
        /// Uses the default ordinal, case-sensitive comparer, so GetValue("defines") does not find
        /// "Defines".
        /// </summary>
        private Dictionary<string, string> values = new Dictionary<string, string>();

        public OTABuildConfiguration(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Copies each property's final value. A repeated name, or a later Define call, overwrites
        /// the earlier value, so the last group applied wins.
        /// </summary>
        public void Define(Microsoft.Build.BuildEngine.BuildPropertyGroup properties)
        {
            foreach (Microsoft.Build.BuildEngine.BuildProperty property in properties)
            {
                values[property.Name] = property.FinalValue;
            }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// A name that was never defined gives null, which propertyAsArray turns into an empty
        /// array.
        /// </summary>
        public string GetValue(string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>
    /// Keeps a back reference to the owning project. This is the IOTAProject given to the parse
    /// manager and returned by PlatformProjectQA.IOTAProject.
    /// </summary>
    class FakeIOTAProject : IOTAProject
    {
        private PlatformProjectQA project;

        public FakeIOTAProject(PlatformProjectQA project)
        {
            this.project = project;
        }
    }

    class OTAProjectGroup : IOTAProjectGroup
    {
    }

    class FakeModuleServices : IOTAModuleServices
    {
    }

    class FakeTimerServices : IOTATimerServices
    {
    }

    /// <summary>
    /// Gives the model the text of the project's files; a file the host does not know yet, such
    /// as an include file, is registered first.
    /// </summary>
    class FakeVirtualFileService : IOTAVirtualFileService
    {
        public string GetFileText(string fileName)
        {
            // A name the host already knows is served from its existing entry; only a miss goes
            // through AddIncludeFile.
            PlatformFile file = QAProjectHost.GetFile(fileName);
            if (file == null)
            {
                file = QAProjectHost.AddIncludeFile(fileName);
            }
            // For a PlatformFileQA, reading Text goes to disk whenever its weak cache is empty.
            return file.Text;
        }
    }
}
