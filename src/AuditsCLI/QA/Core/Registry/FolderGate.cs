/*
 * Works out the folders and environment that the QA tools run with. A single instance, created on
 * first use, gives the shared QA home relative to the executing assembly, the per-user QA folder,
 * and a project's QA folder found through the IDE project manager. trimLastSlash normalises the
 * paths it returns. probeEnvironment fills missing BDS, BDSLIB and PLATFORM variables for the
 * current process, and defaultUnitSearchPath calls it first so that those variables expand into a
 * unit search path.
 */
using System;
using System.IO;
using System.Reflection;

using Borland.Together.OpenAPI3.Config;
using Borland.Together.OpenAPI3.Model;
using Borland.Together.OpenAPI3.Model.Elements;
using Borland.Together.OpenAPI3.Model.Utils;

using Borland.Together.OpenAPI3.IDECore.Project;
using Borland.Together.OpenAPI3.IDECore;
using Borland.SCI;

namespace Branetec.Modeling.AuditsCLI.QA.Core.Registry
{

    #region FolderGate
    class FolderGate
    {
        /**
         * Lazy instantiation encapsulated in getInstance method
         */

        private static FolderGate ourInstance;

        private FolderGate() { }

        /// <summary>
        /// Created on the first call; the same instance is returned afterwards.
        /// </summary>
        public static FolderGate GetInstance()
        {
            if (FolderGate.ourInstance == null)
                FolderGate.ourInstance = new FolderGate();
            return FolderGate.ourInstance;
        }

        public String GetExecutableName()
        {
            return Path.GetFileName(Assembly.GetExecutingAssembly().GetName().CodeBase);
        }

        /*
         * Directory independent implementation, relative to the executing assembly (TGJ-379)
         */
        public String GetQAApplicationHome()
        {
            String myLanguage = LocaleUtil.MyLanguage;
            // Example: an assembly in C:\App\bin with language EN resolves to
            // C:\App\ObjRepos\EN\QA, because DirectoryInfo.FullName collapses the ".." segment.
            String relativePath = @"..\ObjRepos\" + myLanguage + @"\QA";
            System.IO.DirectoryInfo qaAppsDir = new System.IO.DirectoryInfo(Path.Combine(
                Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath), relativePath));

            return trimLastSlash(qaAppsDir.FullName);
        }

        //TGJ-641
        public static String trimLastSlash(String s)
        {
            // Normalises a path to backslashes, single separators and no trailing separator: "
            // c:/a//b/ " becomes "c:\a\b". A UNC path "\\srv\share\" is collapsed to "\srv\share"
            // and loses its leading backslash, then gets "\\" back, giving "\\srv\share".
            s = s.Trim().Replace("/", @"\");
            // A network path (\\server\share) keeps its leading double backslash.
            bool unc = s.StartsWith(@"\\");
            s = s.Replace(@"\\", @"\");
            if (s.EndsWith(@"\")) s = s.Substring(0, s.Length - 1);
            // An absolute path keeps its root where the separator is a slash.
            if (s.StartsWith(@"\") && Path.DirectorySeparatorChar == '\\') s = s.Substring(1, s.Length - 1);
            if (unc) s = @"\\" + s.TrimStart('\\');
            return s;
        }

        public String GetQAUserApplicationHome()
        {
            // The per-user folder comes from the plugin configuration. QA is appended after
            // trimming, and the folder is created if missing so callers can write into it.
            String qaAppsUserDir = trimLastSlash(PluginConfigAccess.getInstance().getDirectory(PluginConfigDirectory.PER_USER)) + @"\QA";
            if (!System.IO.Directory.Exists(qaAppsUserDir))
            {
                System.IO.Directory.CreateDirectory(qaAppsUserDir);
            }
            return qaAppsUserDir;
        }

        /// <summary>
        /// Uses the IDE project's folder when the project manager knows the project by name;
        /// otherwise it uses the libraries model support folder.
        /// </summary>
        public String getProjectRootFolder(SciProject project)
        {
            String p = null;

            IIdeProject iproject = IdeCoreAccess.ProjectManager.SupportedGroup.GetProject(project.Name);
            if (iproject != null)
            {
                p = iproject.Folder;
            }
            else
            {
                p = IdeCoreAccess.ProjectManager.GetLibrariesModelSupportFolderPath();
            }

            return trimLastSlash(p);
        }

        private static Borland.Together.OpenAPI3.Model.Elements.Entity getModelProjectEntity(Borland.Together.OpenAPI3.Model.Elements.Element element)
        {
            return ModelSearchHelper.FindParentByMetaclass(ModelSearchHelper.GetEntity(element), "Project", true);
        }

        /// <summary>
        /// Returns null for a reference that is neither an Element nor a SciElement. An Element is
        /// traced to its enclosing Project entity, and then to the matching SciProject, before the
        /// folder is taken.
        /// </summary>
        internal String getQAFolder(Object reference)
        {
            String p = null;
            if (reference is Element)
            {
                p = getProjectRootFolder(Borland.Together.OpenAPI3.SCI.SciHelperAccess.SciHelper.FindSciProject(getModelProjectEntity((Element)reference))) + "\\QA";
            }
            else if (reference is Borland.SCI.SciElement)
            {
                return getProjectRootFolder(((SciElement)reference).Project) + "\\QA";
            }

            return p;
        }

        /// <summary>
        /// Each variable is set only when it is missing, and only for this process. BDS is filled
        /// first because BDSLIB defaults to BDS\lib. BDS defaults to the parent of the folder
        /// holding this assembly: an assembly in C:\X\bin gives BDS C:\X and BDSLIB C:\X\lib.
        /// </summary>
        internal void probeEnvironment()
        {
            String bds = System.Environment.GetEnvironmentVariable(EnvironmentVariables.BDS);
            if (bds == null)
            {
                // RAD Studio 2007/2009 conventions for the interconnection between the IDE and the commandline tools
                DirectoryInfo toolsFolder = new DirectoryInfo(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath));
                System.IO.DirectoryInfo bdsParent = toolsFolder.Parent;
                bds = bdsParent.FullName;
                System.Environment.SetEnvironmentVariable(EnvironmentVariables.BDS, bds);
            }

            String bdslib = System.Environment.GetEnvironmentVariable(EnvironmentVariables.BDSLIB);
            if (bdslib == null)
            {
                bdslib = Path.Combine(bds, "lib");
                System.Environment.SetEnvironmentVariable(EnvironmentVariables.BDSLIB, bdslib);
            }

            String platform = System.Environment.GetEnvironmentVariable(EnvironmentVariables.PLATFORM);
            if (platform == null)
            {
                // get platform, fallback to Win32
                platform = "Win32";
                System.Environment.SetEnvironmentVariable(EnvironmentVariables.PLATFORM, platform);
            }
        }

        internal String defaultUnitSearchPath()
        {
            probeEnvironment();

            // ExpandEnvironmentVariables leaves unknown names as they are, which is why
            // probeEnvironment runs first. With BDSLIB C:\X\lib and PLATFORM Win32 this gives
            // "C:\X\lib\Win32\debug;C:\X\lib\Win32\release;". Each entry ends in ';', so the TP
            // entries can be appended directly.
            String uspath = System.Environment.ExpandEnvironmentVariables("%BDSLIB%\\%PLATFORM%\\debug;%BDSLIB%\\%PLATFORM%\\release;");
            if (System.Environment.GetEnvironmentVariable("TP") != null)
            {
                uspath += System.Environment.ExpandEnvironmentVariables("%TP%\\lib\\%PLATFORM%\\debug;%TP%\\intermediate\\debug\\dcp;%TP%\\intermediate\\debug\\lib;");
            }
            return uspath;
        }

        private sealed class EnvironmentVariables
        {
            public const String TP = "TP";
            public const String BDS = "BDS";
            public const String BDSLIB = "BDSLIB";
            public const String PLATFORM = "PLATFORM";
        }
    }
    #endregion FolderGate
}
