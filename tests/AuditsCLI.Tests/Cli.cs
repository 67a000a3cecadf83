/*
 * Starts the built program as a child process and builds throwaway Delphi projects for the tests
 * to point it at. Exec runs bin/AuditsCLI.exe under mono with a fixed environment and returns a
 * Run holding the exit code and both output streams. DelphiProject writes a .dproj and its sources
 * into a fresh temp folder and deletes that folder on Dispose, so tests wrap it in using and pass
 * its Dproj path to Exec.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace AuditsCLI.Tests
{
    /// <summary>What one start of the program printed and returned.</summary>
    internal class Run
    {
        public int ExitCode;
        public string Out;
        public string Err;

        public override string ToString()
        {
            return "exit " + ExitCode + "\nstdout:\n" + Out + "\nstderr:\n" + Err;
        }
    }

    /// <summary>Starts bin/AuditsCLI.exe under mono as the README's start command does.</summary>
    internal static class Cli
    {
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test assembly's folder until a folder holds src/AuditsCLI.csproj;
            // that folder is taken as the repository root.
            while (!File.Exists(Path.Combine(dir, "src", "AuditsCLI.csproj")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static Run Exec(params string[] args)
        {
            return ExecIn(Path.Combine(Root, "bin"), null, args);
        }

        public static Run ExecIn(string binDir, IDictionary<string, string> env, params string[] args)
        {
            // The executable path and each argument are quoted by Quote and joined with spaces, so
            // a value such as "my units" reaches the program as one argument.
            var psi = new ProcessStartInfo("mono")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                Arguments = string.Join(" ", new[] { Path.Combine(binDir, "AuditsCLI.exe") }.Concat(args).Select(Quote)),
            };
            // MONO_IOMAP=all lets the program open the backslash paths in the generated .dproj
            // files. AUDITSCLI_FULLTRACE is removed so an inherited value cannot change stderr;
            // only env can set it again.
            psi.EnvironmentVariables["LANG"] = "en_US.UTF-8";
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables.Remove("AUDITSCLI_FULLTRACE");
            if (env != null)
                foreach (var e in env)
                    psi.EnvironmentVariables[e.Key] = e.Value;
            using (var p = Process.Start(psi))
            {
                // stdout is drained asynchronously while stderr is read to its end, so neither
                // pipe can fill and stall the child.
                var stdout = p.StandardOutput.ReadToEndAsync();
                string stderr = p.StandardError.ReadToEnd();
                p.WaitForExit();
                return new Run { ExitCode = p.ExitCode, Out = stdout.Result, Err = stderr };
            }
        }

        private static string Quote(string arg)
        {
            // Example: a"b becomes "a\"b".
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }

    /// <summary>
    /// A Delphi project written into a new temporary folder: P.dproj with the given properties,
    /// a DCCReference per .pas file, and the files themselves.
    /// </summary>
    internal class DelphiProject : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "auditscli-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// namesAndTexts alternates relative path and file text. Only .pas paths get a
        /// DCCReference, with slashes turned to backslashes, so an include file is written but not
        /// listed.
        /// </summary>
        public DelphiProject(string properties, params string[] namesAndTexts)
        {
            var items = new StringBuilder();
            for (int i = 0; i < namesAndTexts.Length; i += 2)
            {
                Write(namesAndTexts[i], namesAndTexts[i + 1]);
                if (namesAndTexts[i].EndsWith(".pas"))
                    items.AppendFormat("    <DCCReference Include=\"{0}\" />\n", namesAndTexts[i].Replace('/', '\\'));
            }
            // properties goes inside the first PropertyGroup, after the default Config of Debug. A
            // caller may close that group and open others, because the template's own closing tag
            // ends whichever group is left open.
            Write("P.dproj", "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n"
                + "  <PropertyGroup>\n    <Config Condition=\"'$(Config)'==''\">Debug</Config>\n" + properties + "\n  </PropertyGroup>\n"
                + "  <ItemGroup>\n" + items + "  </ItemGroup>\n</Project>\n");
        }

        public string Dproj { get { return File("P.dproj"); } }

        public string File(string relative)
        {
            return Path.Combine(Dir, relative);
        }

        public void Write(string relative, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File(relative)));
            System.IO.File.WriteAllText(File(relative), text);
        }

        public void Dispose()
        {
            if (Directory.Exists(Dir))
                Directory.Delete(Dir, true);
        }
    }
}
