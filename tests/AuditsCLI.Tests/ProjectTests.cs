/*
 * Covers how a .dproj is found, read and configured, and where the report lands. Each test builds
 * a one-unit project from Unit, runs the program, and checks the exit code, the files it writes,
 * and the settings that -v prints.
 */
using System.IO;
using Xunit;

namespace AuditsCLI.Tests
{
    /// <summary>Loading projects and the command-line options that shape a run.</summary>
    public class ProjectTests
    {
        private const string Unit = "unit U;\ninterface\ntype\n  TA = class\n    procedure Run;\n  end;\nimplementation\nprocedure TA.Run;\nbegin\nend;\nend.\n";

        [Fact]
        public void ReportGoesBesideTheProject()
        {
            // With no -o, the report is written as P.audits.xml or P.metrics.html beside P.dproj,
            // named after the project and the mode.
            using (var p = new DelphiProject("", "U.pas", Unit))
            {
                Run audits = Cli.Exec("--audits", p.Dproj);
                Assert.Equal(0, audits.ExitCode);
                Assert.Contains("Running analysis of P...", audits.Out);
                Assert.Contains("Finished analysis of P.", audits.Out);
                Assert.True(File.Exists(p.File("P.audits.xml")), audits.ToString());

                Run metrics = Cli.Exec("--metrics", "--html", p.Dproj);
                Assert.Equal(0, metrics.ExitCode);
                Assert.True(File.Exists(p.File("P.metrics.html")), metrics.ToString());
            }
        }

        [Fact]
        public void OutputOptionCreatesItsFolderOrFails()
        {
            using (var p = new DelphiProject("", "U.pas", Unit))
            {
                Run ok = Cli.Exec("--audits", "-o", p.File("out/r.xml"), p.Dproj);
                Assert.Equal(0, ok.ExitCode);
                Assert.True(File.Exists(p.File("out/r.xml")), ok.ToString());

                // The file "taken" stands where the output folder would have to be created, so the
                // write has to fail, and the expected exit code is 1.
                p.Write("taken", "a file, not a folder");
                Run blocked = Cli.Exec("--audits", "-o", p.File("taken/r.xml"), p.Dproj);
                Assert.Equal(1, blocked.ExitCode);
                Assert.Contains("Cannot write the output file " + p.File("taken/r.xml"), blocked.Err);
            }
        }

        [Fact]
        public void BuildConfigSelectsThatConfiguration()
        {
            // The properties close the default group and add one group per configuration. With no
            // --build-config, Config falls back to Debug from the DelphiProject template.
            string props = "  </PropertyGroup>\n"
                + "  <PropertyGroup Condition=\"'$(Config)'=='Debug'\">\n    <Defines>DEBUG</Defines>\n    <IncludePath>dinc</IncludePath>\n  </PropertyGroup>\n"
                + "  <PropertyGroup Condition=\"'$(Config)'=='Release'\">\n    <Defines>RELEASE;NOLOG</Defines>\n    <IncludePath>rinc</IncludePath>";
            using (var p = new DelphiProject(props, "U.pas", Unit))
            {
                Run debug = Cli.Exec("--audits", "-v", p.Dproj);
                Assert.Contains("Using configuration: Debug", debug.Out);
                Assert.Contains("Defines: DEBUG\n", debug.Out);

                Run release = Cli.Exec("--audits", "-v", "--build-config=Release", p.Dproj);
                Assert.Equal(0, release.ExitCode);
                Assert.Contains("Using configuration: Release", release.Out);
                Assert.Contains("Include path: rinc\n", release.Out);
                Assert.Contains("Defines: RELEASE;NOLOG\n", release.Out);
            }
        }

        [Fact]
        public void VerboseListsTheSearchPathsInTheirOrder()
        {
            string props = "    <Defines>PROJ</Defines>\n    <IncludePath>inc</IncludePath>\n"
                + "    <DCC_UnitSearchPath>units;my units</DCC_UnitSearchPath>\n    <DCC_UnitAlias>WinTypes=Windows</DCC_UnitAlias>";
            using (var p = new DelphiProject(props, "U.pas", Unit))
            {
                // The expected lines show that command-line entries come before the project's for
                // search path, include path and defines, while aliases list the project's first.
                // "my units" is quoted because of its space.
                Run r = Cli.Exec("--audits", "-v", "-DCLI", "-Icinc", "-Ucunits", "-AOld=New", p.Dproj);
                Assert.Equal(0, r.ExitCode);
                Assert.Contains("Unit search path: cunits;units;\"my units\"\n", r.Out);
                Assert.Contains("Include path: cinc;inc\n", r.Out);
                Assert.Contains("Defines: CLI;PROJ\n", r.Out);
                Assert.Contains("Unit aliases: WinTypes=Windows;Old=New\n", r.Out);
                Assert.Contains("Output file: " + Path.Combine(p.Dir, "P.audits.xml"), r.Out);
            }
            using (var p = new DelphiProject("", "U.pas", Unit))
            {
                Run r = Cli.Exec("--audits", "-v", p.Dproj);
                // With no DCC_UnitSearchPath, the search path is expected to start under the
                // repository root's lib\Win32\debug. GetDirectoryName on Root plus "/" gives Root
                // with no trailing separator.
                Assert.Contains("Unit search path: " + Path.GetDirectoryName(Cli.Root + "/") + "/lib\\Win32\\debug;", r.Out);

                // A string option with no value leaves the dash argument after it to its own option.
                Run empty = Cli.Exec("--audits", "-D", "-v", p.Dproj);
                // -D takes no value here, so Defines prints empty, and -v still switches on
                // verbose output.
                Assert.Contains("Defines: \n", empty.Out);
            }
        }

        [Fact]
        public void QuietDropsProgressButNotErrors()
        {
            using (var p = new DelphiProject("", "U.pas", Unit))
            {
                Run r = Cli.Exec("--audits", "-q", "--id=L1", p.Dproj);
                Assert.Equal(0, r.ExitCode);
                // -q empties stdout, yet the unknown id L1 is still reported on stderr and the run
                // exits 0.
                Assert.Equal("", r.Out);
                Assert.Contains("Bad parameter: L1", r.Err);
            }
        }

        [Fact]
        public void CppAndUnreadableProjectsAreRefused()
        {
            using (var p = new DelphiProject("    <ProjectType>CppVCLApplication</ProjectType>", "U.pas", Unit))
            {
                Run cpp = Cli.Exec("--audits", p.Dproj);
                Assert.Equal(1, cpp.ExitCode);
                Assert.Contains("C++ projects are not supported.", cpp.Err);

                // The same project, with a non-C++ ProjectType but a .cbproj extension, is
                // expected to be refused too.
                p.Write("C.cbproj", File.ReadAllText(p.Dproj).Replace("CppVCLApplication", "Application"));
                Run cbproj = Cli.Exec("--audits", p.File("C.cbproj"));
                Assert.Equal(1, cbproj.ExitCode);
                Assert.Contains("C++ projects are not supported.", cbproj.Err);

                Run missing = Cli.Exec("--audits", p.File("none.dproj"));
                Assert.Equal(1, missing.ExitCode);
                Assert.Contains("Failed to load project " + p.File("none.dproj"), missing.Err);

                // "<Project" is unterminated XML, so the load fails with exit code 1.
                p.Write("bad.dproj", "<Project");
                Run malformed = Cli.Exec("--audits", p.File("bad.dproj"));
                Assert.Equal(1, malformed.ExitCode);
                Assert.Contains("Failed to load project", malformed.Err);
            }
        }

        [Fact]
        public void ReferencedProjectsAreLoadedAndAnalysed()
        {
            // The properties close the group to insert an ItemGroup that lists q\Q.dproj, then
            // reopen a group for the template to close.
            using (var p = new DelphiProject("  </PropertyGroup>\n  <ItemGroup>\n    <Projects Include=\"q\\Q.dproj\" />\n  </ItemGroup>\n  <PropertyGroup>", "U.pas", Unit))
            {
                // Q.dproj is P's text without the Projects item and with V.pas in place of U.pas,
                // so V.pas resolves beside Q in q/.
                p.Write("q/Q.dproj", File.ReadAllText(p.Dproj).Replace("<Projects Include=\"q\\Q.dproj\" />", "").Replace("U.pas", "V.pas"));
                p.Write("q/V.pas", Unit.Replace("unit U;", "unit V;"));
                Run r = Cli.Exec("--metrics", p.Dproj);
                Assert.Equal(0, r.ExitCode);
                Assert.Contains("Running analysis of P...", r.Out);
                Assert.Contains("Finished analysis of P.", r.Out);
                Assert.Contains("Running analysis of Q...", r.Out);
                Assert.Contains("Finished analysis of Q.", r.Out);
            }
        }
    }
}
