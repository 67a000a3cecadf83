/*
 * Loads MSBuild project files into one in-memory list of PlatformProjectQA objects that is shared
 * by the whole process, and answers lookups over that list. LoadProject reads each project's item
 * groups and follows project references recursively. It collects compile and reference items into
 * a new PlatformProjectQA and records that project in the static list. Projects, GetProject,
 * ActiveProject and AllFiles all read the same list. AddIncludeFile registers files that belong to
 * no project, and GetFile answers path lookups from a table built on first use that covers both
 * kinds of file.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.Build.BuildEngine;

using Borland.Together.OpenAPI3.Config;
using Borland.Together.OpenAPI3.Model;
using Borland.Together.OpenAPI3.Model.Elements;
using Borland.Together.OpenAPI3.Model.Utils;

using Borland.Together.OpenAPI3.IDECore.Project;
using Borland.Together.OpenAPI3.IDECore;
using Borland.SCI;

using VFS;

using Borland.Studio.ToolsAPI;

namespace Branetec.Modeling.AuditsCLI.ProjectQA
{
    #region QAProjectHost
    /// <summary>
    ///	Project launcher: loads project files in memory;
    ///	Using references information from the project you can create any kind of scope (for building dependency graph).
    /// </summary>
    public class QAProjectHost
    {
        /// <summary>
        /// Joins a base directory with an item path that may be relative, then normalises the
        /// result through FileInfo so that ".." segments resolve: "C:\proj" with "..\lib\a.pas"
        /// gives "C:\lib\a.pas". If p2 is rooted, it replaces p1 entirely.
        /// </summary>
        private static String CombinePath(String p1, String p2)
        {
            return (new FileInfo(System.IO.Path.Combine(p1, p2))).FullName;
        }

        /// <summary>
        /// Used to cache all PlatformFile-s that where processed so far.
        /// 
        /// Every time the model gets audited some existing platform files may be (re)processed and some new may be introduced.
        /// This table stores all the PlatformFile-s the are on the "audit path" for excuting analyzers</summary>
        static Hashtable quickFilesTable = null;

        /// <summary>
        /// Returns null when the file is already in the list, when it is a C++ project, or when it
        /// has no DelphiCompile or DCCReference items. Any exception thrown while loading or
        /// scanning is caught here, so the result is whatever project had been built up to that
        /// point.
        /// </summary>
        public static PlatformProjectQA LoadProject(String fileName, String buildConfiguration, out String errmsg)
        {
            errmsg = null;
            PlatformProjectQA retVal = null;
            // The duplicate check compares each loaded project's full name with fileName using
            // culture-sensitive, case-sensitive string.Compare. The same file given with different
            // casing, or as a relative path, is therefore not matched.
            if (projects.Find(delegate(PlatformProjectQA pp) { return string.Compare(pp.FullName, fileName) == 0; }) != null)
                return null;
            try
            {
                // BinPath points the build engine at the folder of its own assembly. If setting it
                // fails, the failure is ignored and loading goes on.
                Engine.GlobalEngine.BinPath = System.IO.Path.GetDirectoryName(typeof(Engine).Assembly.Location);
            }
            catch
            {
            }
            Project prj = new Project(Engine.GlobalEngine);
            try
            {
                // .cbproj files are refused by their extension before anything is loaded. Other
                // C++ projects are caught later by their ProjectType property.
                if (fileName.ToLowerInvariant().EndsWith(".cbproj"))
                {
                    errmsg = "error_cpp_not_supported";
                    return null;
                }
                prj.Load(fileName);
                FileInfo projFile = new FileInfo(prj.FullFileName);
                if (buildConfiguration != null && buildConfiguration != string.Empty)
                {
                    // Config is set as a global property before EvaluatedProperties is read, so
                    // the evaluation uses the requested configuration. A null or empty value keeps
                    // the project's default configuration.
                    prj.GlobalProperties.SetProperty("Config", buildConfiguration);
                }

                // The evaluated Config value names the configuration, and Define then fills it
                // from all evaluated properties.
                OTABuildConfiguration otabc = new OTABuildConfiguration(prj.EvaluatedProperties["Config"].FinalValue);
                otabc.Define(prj.EvaluatedProperties);

                BuildProperty projectTypeProperty = prj.EvaluatedProperties["ProjectType"];
                if ((projectTypeProperty != null) && (projectTypeProperty.Value.StartsWith("Cpp")))
                {
                    errmsg = "error_cpp_not_supported";
                    return null;
                }

                foreach (BuildItemGroup group in prj.ItemGroups)
                {
                    foreach (BuildItem itemgroup in group)
                    {
                        switch(itemgroup.Name)
                        {
                            // A referenced project is loaded through this same method, with its
                            // path resolved against this project's folder. It is added to the list
                            // in its own right, not linked to retVal. It writes into the same
                            // errmsg, so the message the caller sees may come from a referenced
                            // project.
                            case "Projects":
                                //project reference
                                LoadProject(CombinePath(projFile.Directory.FullName, itemgroup.Include), buildConfiguration, out errmsg);
                                // **** recursive call
                                break;

                            case "DelphiCompile":
                            case "DCCReference":
                                // The project object is created on the first compile or reference
                                // item. A project file that holds only project references
                                // therefore yields null and is never added to the list.
                                if (retVal == null)
                                {
                                    retVal = new PlatformProjectQA(projFile.FullName);
                                    retVal.SetConfiguration(otabc);
                                    projects.Add(retVal);
                                }
                                retVal.addDCCReference(CombinePath(projFile.Directory.FullName,itemgroup.Include));
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        private static List<PlatformProjectQA> projects = new List<PlatformProjectQA>();
        private static List<PlatformFile> includeFiles = new List<PlatformFile>();

        public static List<PlatformProjectQA> Projects
        {
            get { return projects; }
        }

        /// <summary>
        /// Matches on Name, not FullName, and returns the first match or null.
        /// </summary>
        public static PlatformProjectQA GetProject(String projectName)
        {
            return Projects.Find(delegate(PlatformProjectQA p) { return p.Name == projectName; });
        }

        public static IOTAProjectGroup MainProjectGroup
        {
            get
            {
                // Every read creates a new OTAProjectGroup instance.
                return new OTAProjectGroup();
            }
        }

        public static IOTAProject ActiveProject
        {
            get
            {
                // Takes the first project added to the list. In a recursive load this can be a
                // referenced project, if its compile items were reached before the parent's. With
                // an empty list the index throws ArgumentOutOfRangeException.
                return projects[0].IOTAProject;

            }
        }

        public static List<PlatformFile> AllFiles
        {
            get
            {
                // Builds a fresh list on every read: all files of each project in list order,
                // followed by each include file.
                List<PlatformFileQA> all = new List<PlatformFileQA>();
                Projects.ForEach(delegate(PlatformProjectQA proj) { all.AddRange(proj.FilesAsList); });
                // The cast holds because include files enter this list only through
                // AddIncludeFile, which creates PlatformFileQA objects.
                includeFiles.ForEach(delegate(PlatformFile pf) { all.Add((PlatformFileQA)pf); });
                return all.ConvertAll<PlatformFile>(delegate(PlatformFileQA inf) { return inf; });
            }
        }

        /// <summary>
        /// Gets the known PlatformFile for the given path (case-insensitive), or null if there is none.</summary>
        /// <param name="fileName"> path to the file </param>
        /// <returns> the matched PlatformFile </returns>
        public static PlatformFile GetFile(String fileName)
        {
            // The table is filled once, from AllFiles, on the first lookup; after that only
            // AddIncludeFile adds entries to it. Keys are lowercased full names, so "C:\Src\A.pas"
            // and "c:\src\a.pas" share one entry and the later file wins.
            if (quickFilesTable == null)
            {
                quickFilesTable = new Hashtable();
                AllFiles.ForEach(delegate(PlatformFile f) { quickFilesTable[f.FullName.ToLowerInvariant()] = f; });
            }
            return (PlatformFile)quickFilesTable[fileName.ToLowerInvariant()];
        }

        internal static PlatformFileQA AddIncludeFile(String fileName)
        {
            // An include file belongs to no project, which is why the owner argument is null.
            PlatformFileQA newInc = new PlatformFileQA(null, fileName);
            includeFiles.Add(newInc);
            // Before the first GetFile call the table does not exist yet; the file is picked up
            // from AllFiles when the table is built.
            if (quickFilesTable != null)
                quickFilesTable[fileName.ToLowerInvariant()] = newInc;
            return newInc;
        }
    }
    #endregion QAProjectHost
}
