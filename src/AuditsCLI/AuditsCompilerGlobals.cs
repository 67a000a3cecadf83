/*
 * Feeds command-line and project settings to the compiler through CompilerGlobals overrides. The
 * constructor merges option lists with the project's lists into semicolon-separated strings,
 * GetCompilerOptions turns them into compiler switches, and the getters expose them for verbose
 * output. The remaining overrides report no debugger, background compile, code insight or
 * main-thread request, and do nothing for locking, compile tracking or editor display.
 */
using System;
using Borland.Delphi;

using Branetec.Modeling.AuditsCLI.ProjectQA;
using Branetec.Modeling.AuditsCLI.QA.Core.Registry;
using System.Collections.Generic;

namespace Branetec.Modeling.AuditsCLI
{
    class AuditsCompilerGlobals : CompilerGlobals
    {
        string unitDir;
        string srcDir;
        string defines;
        string aliases;

        /// <summary>
        /// True in a 64-bit process; Externs also uses it to choose which compiler DLL imports to
        /// call.
        /// </summary>
        static internal bool is64bit = IntPtr.Size == 8;

        public AuditsCompilerGlobals(CliOptions options, PlatformProjectQA project)
            : base()
        {
            // Command-line values come before project values, except for aliases, where project
            // aliases come first. Example: -DDEBUG with project define WIN32 gives "DEBUG;WIN32".
            defines = joinQuoted(options["D"], project.Defines);
            srcDir = joinQuoted(options["I"], project.Includes);
            unitDir = joinQuoted(options["U"], project.UnitSearchPath);
            // An empty unit path falls back to the default search path from FolderGate.
            if (unitDir == string.Empty || unitDir == null)
            {
                unitDir = FolderGate.GetInstance().defaultUnitSearchPath();
            }

            aliases = joinQuoted(project.UnitAliases, options["A"]);
        }

        public static string Platform
        {
            get
            {
                return (is64bit) ? "Win64" : "Win32";
            }
        }

        /// <summary>
        /// Empty entries are dropped and entries containing a space are quoted, so {"a", ""} and
        /// {"b c"} give a;"b c".
        /// </summary>
        private string joinQuoted(string[] first, string[] second) 
        {
            List<string> all = new List<string>(first.Length + second.Length);
            all.AddRange(first);
            all.AddRange(second);
            int i = 0;
            while (i < all.Count)
            {
                if (all[i].Length == 0)
                {
                    all.RemoveAt(i);
                }
                else
                {
                    all[i] = (all[i].IndexOf(' ') == -1) ? all[i] : ("\"" + all[i] + "\"");
                    i++;
                }
            }
            return String.Join(";", all.ToArray());
        }

        protected override void SetKibitzedSinceCompiled(string filename)
        {
        }

        /// <summary>
        /// Options are rebuilt from scratch on each call, whatever was passed in, and compState is
        /// left unchanged. Fixed switches come first, then -D, -U, -I and -A with the joined lists,
        /// which may be empty.
        /// </summary>
        protected override void GetCompilerOptions(string filename, ref string options, ref int compState)
        {
            options = string.Empty;

            options += " -$O- -$W+ -$J+ --no-config -Q -Z -V -VN -$M16384,70000 -K5202FFFF";

            options += " -D" + defines;
            options += " -U" + unitDir;
            options += " -I" + srcDir;
            options += " -A" + aliases;
        }

        internal string getUnitSearchPath()
        {
            return unitDir;
        }

        internal string getIncludePath()
        {
            return srcDir;
        }

        internal string getDefines()
        {
            return defines;
        }

        internal string getAliases()
        {
            return aliases;
        }

        protected override bool IsDebuggerRunning()
        {
            return false;
        }

        protected override bool IsBackgroundCompileActive()
        {
            return false;
        }

        protected override bool IsCodeInsightActive()
        {
            return false;
        }

        protected override void Lock() { }

        protected override void UnLock() { }

        protected override bool MainThreadRequest()
        {
            return false;
        }

        protected override void ShowFileInEditor(string SFileName, int LineNum, bool AddHistory) { }
    }
}
