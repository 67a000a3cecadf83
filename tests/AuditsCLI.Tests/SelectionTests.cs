/*
 * Checks how analyzers are listed and chosen. --id-help prints the analyzers of the selected mode,
 * and --id and --config pick analyzers and set their parameters. AuditIds turns each finding in
 * P.audits.xml into "id:line".
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace AuditsCLI.Tests
{
    /// <summary>Listing analyzers and choosing them: --id-help, --id and --config.</summary>
    public class SelectionTests
    {
        private static string[] AuditIds(DelphiProject p, params string[] options)
        {
            Run r = Cli.Exec(new[] { "--audits" }.Concat(options).Concat(new[] { p.Dproj }).ToArray());
            Assert.True(r.ExitCode == 0, r.ToString());
            return XDocument.Load(p.File("P.audits.xml")).Root.Elements("audit")
                .Select(a => a.Attribute("audit-id").Value + ":" + a.Attribute("line").Value).ToArray();
        }

        [Fact]
        public void IdHelpListsTheAnalyzersOfTheMode()
        {
            Run audits = Cli.Exec("--audits", "--id-help");
            Assert.Equal(0, audits.ExitCode);
            // Each listing row is expected to give the id, whether it is enabled, and the name,
            // separated by spaces.
            Assert.Matches(@"\nLL +True +Long Line", audits.Out);
            Assert.Matches(@"\nTN +True +Type Name", audits.Out);
            Assert.DoesNotContain("LOC", audits.Out);

            Run metrics = Cli.Exec("--metrics", "--id-help");
            Assert.Contains("Lines Of Code", metrics.Out);
            Assert.Contains("Number Of Methods", metrics.Out);
            Assert.DoesNotContain("Long Line", metrics.Out);

            Run all = Cli.Exec("--id-help");
            Assert.Contains("Long Line", all.Out);
            Assert.Contains("Lines Of Code", all.Out);
        }

        [Fact]
        public void IdHelpPatternShowsParametersAndAnExample()
        {
            // The pattern L+ keeps only the LL entry and shows its max parameter, default 80, plus
            // a sample --id.
            Run r = Cli.Exec("--audits", "--id-help=L+");
            Assert.Equal(0, r.ExitCode);
            Assert.Matches(@"\n  max +80 ", r.Out);
            Assert.Contains("--id=LL:max=80", r.Out);
            Assert.DoesNotContain("Type Name", r.Out);

            // "(" is not a usable pattern, so the descriptor load error is expected on stderr.
            Run bad = Cli.Exec("--audits", "--id-help=(");
            Assert.Contains("Failed to load the analyzer descriptors", bad.Err);
        }

        [Fact]
        public void IdSelectsAnalyzersAndTheirParameters()
        {
            using (var p = Sources.TwoUnits())
            {
                Assert.Equal(new[] { "LL:8", "TN:12" }, AuditIds(p));
                Assert.Equal(new[] { "LL:8" }, AuditIds(p, "--id=LL"));
                Assert.Empty(AuditIds(p, "--id=LL:max=120"));
                Assert.Equal(new[] { "LL:9", "LL:12", "LL:21", "LL:8" }, AuditIds(p, "--id=LL:max=20"));

                // L1 is not an analyzer id, and TN:prefix has no value. Both are reported while
                // the run still exits 0, leaving exactly one finding.
                Run bad = Cli.Exec("--audits", "--id=L1,TN:prefix", p.Dproj);
                Assert.Equal(0, bad.ExitCode);
                Assert.Contains("Bad parameter: L1", bad.Err);
                Assert.Contains("Bad parameter: prefix", bad.Err);
                Assert.Single(XDocument.Load(p.File("P.audits.xml")).Root.Elements("audit"));
            }
        }

        [Fact]
        public void ConfigFileChoosesAndIdLayersOverIt()
        {
            using (var p = Sources.TwoUnits())
            {
                p.Write("settings.xml", "<settings>\n  <analyzer id=\"LL\" enabled=\"true\">\n    <parameter id=\"max\" value=\"20\" />\n  </analyzer>\n"
                    + "  <analyzer id=\"TN\" enabled=\"true\">\n    <parameter id=\"prefix\" value=\"S\" />\n  </analyzer>\n</settings>\n");
                string config = "--config=" + p.File("settings.xml");
                Assert.Equal(new[] { "LL:9", "LL:12", "LL:21", "LL:8", "TN:6", "TN:21", "TN:2" }, AuditIds(p, config));
                // --id=TN- turns TN off on top of the settings file, and LL keeps max=20.
                Assert.Equal(new[] { "LL:9", "LL:12", "LL:21", "LL:8" }, AuditIds(p, config, "--id=TN-"));

                Run missing = Cli.Exec("--audits", "--config=" + p.File("none.xml"), p.Dproj);
                Assert.Equal(1, missing.ExitCode);
                Assert.Contains("Failed to load the settings file " + p.File("none.xml"), missing.Err);
            }
        }
    }
}
