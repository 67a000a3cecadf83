/*
 * Covers what the program does before and around any analysis: the help texts, unknown arguments,
 * and an exception that escapes realMain. The last test runs a copy of bin without one compiler
 * library to check the failure message with and without the full-trace variable.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace AuditsCLI.Tests
{
    /// <summary>Starting the program: help, argument errors and failures that escape realMain.</summary>
    public class StartTests
    {
        [Fact]
        public void NoArgumentPrintsTheBriefHelp()
        {
            Run r = Cli.Exec();
            Assert.Equal(0, r.ExitCode);
            Assert.Contains("Usage: AuditsCLI.exe", r.Out);
            Assert.DoesNotContain("--id-help", r.Out);
        }

        [Fact]
        public void HelpPrintsTheFullHelpWithTabs()
        {
            foreach (string option in new[] { "--help", "-h" })
            {
                // Help wins over the unknown --bogus after it, so the run exits 0 and stderr stays
                // empty.
                Run r = Cli.Exec("--audits", option, "--bogus");
                Assert.Equal(0, r.ExitCode);
                Assert.Contains("\t--id-help", r.Out);
                // The help text must hold real tab characters, not a backslash followed by t.
                Assert.DoesNotContain("\\t", r.Out);
                Assert.Equal("", r.Err);
            }
        }

        [Fact]
        public void UnknownArgumentIsReportedAndTheRunGoesOn()
        {
            // An unknown argument is only reported. With no mode the run still exits 0, but with a
            // mode and no project it exits 1.
            Run noMode = Cli.Exec("--bogus");
            Assert.Equal(0, noMode.ExitCode);
            Assert.Contains("Unknown argument: --bogus", noMode.Err);
            Assert.Contains("Specify --audits or --metrics.", noMode.Err);

            Run noProject = Cli.Exec("--metrics", "--bogus");
            Assert.Equal(1, noProject.ExitCode);
            Assert.Contains("Unknown argument: --bogus", noProject.Err);
            Assert.Contains("Syntax error", noProject.Err);
        }

        [Fact]
        public void MissingCompilerLibraryIsReportedWithTheProgramName()
        {
            // One folder for every run: the program records its language per executable path.
            string bin = Path.Combine(Path.GetTempPath(), "auditscli-nodll", "bin");
            if (Directory.Exists(bin))
                Directory.Delete(bin, true);
            Directory.CreateDirectory(bin);
            try
            {
                // Every file from bin is copied except dcc64250.dll, so the run fails when that
                // library is loaded.
                foreach (string f in Directory.GetFiles(Path.Combine(Cli.Root, "bin")))
                    if (Path.GetFileName(f) != "dcc64250.dll")
                        File.Copy(f, Path.Combine(bin, Path.GetFileName(f)));

                Run plain = Cli.ExecIn(bin, null, "--audits", "some.dproj");
                Assert.Contains("AuditsCLI.exe failed: [", plain.Err);
                Assert.Contains("dcc64250", plain.Err);
                // The symbol CompilerInit0 is expected only when AUDITSCLI_FULLTRACE is set, as in
                // the second run.
                Assert.DoesNotContain("CompilerInit0", plain.Err);

                Run traced = Cli.ExecIn(bin, new Dictionary<string, string> { { "AUDITSCLI_FULLTRACE", "1" } }, "--audits", "some.dproj");
                Assert.Contains("dcc64250", traced.Err);
                Assert.Contains("CompilerInit0", traced.Err);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(bin), true);
            }
        }
    }
}
