/*
 * Checks which classes and method counts reach the analysis by running --metrics and reading
 * P.metrics.xml. Each subject is reduced to "fullName=NOM value", and a unit shows an empty value.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace AuditsCLI.Tests
{
    /// <summary>What the code model makes of the units: the classes and methods that reach the analysis.</summary>
    public class ModelTests
    {
        private static string[] Subjects(DelphiProject p, params string[] options)
        {
            // Options go between the mode and the project path. A nonzero exit fails the test and
            // shows the run's full output.
            Run r = Cli.Exec(new[] { "--metrics" }.Concat(options).Concat(new[] { p.Dproj }).ToArray());
            Assert.True(r.ExitCode == 0, r.ToString());
            return XDocument.Load(p.File("P.metrics.xml")).Root.Elements("subject")
                .Select(s => s.Attribute("fullName").Value + "=" + s.Elements("metric")
                    .Single(m => m.Attribute("metric-id").Value == "NOM").Attribute("value").Value)
                .ToArray();
        }

        [Fact]
        public void ClassesFollowTheDefinesAndIncludes()
        {
            using (var p = Sources.TwoUnits())
            {
                // Without DEBUG, the ELSE branch keeps TReleaseOnly with Log, so its count is 1.
                // -DDEBUG swaps in TDebugOnly instead. -DQUIET drops Log, leaving 0. B.TIncluded
                // comes from sub/Extra.inc.
                Assert.Equal(new[] { "A=", "A.Second=1", "A.TFirst=2", "A.TReleaseOnly=1", "B=", "B.TIncluded=1" }, Subjects(p));
                Assert.Equal(new[] { "A=", "A.Second=1", "A.TDebugOnly=1", "A.TFirst=2", "B=", "B.TIncluded=1" }, Subjects(p, "-DDEBUG"));
                Assert.Contains("A.TReleaseOnly=0", Subjects(p, "-DQUIET"));
            }
        }

        [Fact]
        public void ProjectDefinesCountLikeCommandLineOnes()
        {
            using (var p = Sources.TwoUnits("    <Defines>QUIET;DEBUG</Defines>"))
            {
                // With DEBUG among the project's own Defines, the DEBUG branch is taken just as it
                // is with -DDEBUG.
                Assert.Contains("A.TDebugOnly=1", Subjects(p));
            }
        }

        [Fact]
        public void MissingSystemUnitIsOnlyAWarning()
        {
            using (var p = Sources.TwoUnits())
            {
                Run without = Cli.Exec("--metrics", p.Dproj);
                Assert.Equal(0, without.ExitCode);
                Assert.Contains("System.TObject was not found", without.Err);

                // This is a minimal System unit that declares TObject. The next line lists it as
                // the first DCCReference, and the test expects the warning to go away.
                p.Write("System.pas", "unit System;\ninterface\ntype\n  TObject = class\n    constructor Create;\n  end;\nimplementation\nend.\n");
                p.Write("P.dproj", System.IO.File.ReadAllText(p.Dproj).Replace("<ItemGroup>", "<ItemGroup>\n    <DCCReference Include=\"System.pas\" />"));
                Run with = Cli.Exec("--metrics", p.Dproj);
                Assert.Equal(0, with.ExitCode);
                Assert.DoesNotContain("System.TObject", with.Err);
            }
        }
    }
}
