/*
 * Runs both modes on Sources.TwoUnits and checks the XML and HTML reports field by field. It
 * covers finding order, line numbers, character offsets, severities, relative and absolute URLs,
 * and the common folder chosen as the project path.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace AuditsCLI.Tests
{
    /// <summary>Running the audits and metrics and the reports they write.</summary>
    public class ReportTests
    {
        private static int NonBlankLines(string text)
        {
            // Counts the lines that have any non-whitespace character, which the LOC metric is
            // expected to equal.
            return text.Split('\n').Count(l => l.Trim().Length > 0);
        }

        [Fact]
        public void AuditsReportHoldsOneNodePerFinding()
        {
            using (var p = Sources.TwoUnits())
            {
                Run r = Cli.Exec("--audits", p.Dproj);
                Assert.True(r.ExitCode == 0, r.ToString());
                Assert.Contains("Long Line", r.Out);

                XElement root = XDocument.Load(p.File("P.audits.xml")).Root;
                Assert.Equal("Audits of P", root.Element("header").Attribute("title").Value);
                // The project path is the folder shared by A.pas and sub/B.pas, with a trailing
                // slash, and audit urls are relative to it.
                Assert.Equal(p.Dir + "/", root.Element("project").Attribute("path").Value);
                var audits = root.Elements("audit").ToList();
                Assert.Equal(new[] { "LL", "TN" }, audits.Select(a => a.Attribute("audit-id").Value));

                XElement ll = audits[0];
                Assert.Equal("sub/B.pas", ll.Attribute("url").Value);
                Assert.Equal("B", ll.Attribute("resource").Value);
                Assert.Equal("8", ll.Attribute("line").Value);
                // start and end are character offsets into the file text, with end exclusive.
                // Cutting B from start to end must give back exactly LongLine.
                int start = int.Parse(ll.Attribute("start").Value), end = int.Parse(ll.Attribute("end").Value);
                Assert.Equal(Sources.B.IndexOf(Sources.LongLine), start);
                Assert.Equal(Sources.LongLine, Sources.B.Substring(start, end - start));

                XElement tn = audits[1];
                Assert.Equal("A.pas", tn.Attribute("url").Value);
                Assert.Equal("A.Second", tn.Attribute("resource").Value);
                Assert.Equal("12", tn.Attribute("line").Value);
                start = int.Parse(tn.Attribute("start").Value);
                end = int.Parse(tn.Attribute("end").Value);
                Assert.Equal("Second", Sources.A.Substring(start, end - start));
                Assert.Equal("0", ll.Attribute("severity").Value);
                Assert.Equal("1", tn.Attribute("severity").Value);
                Assert.All(audits, a => Assert.Equal("audit", a.Attribute("inspector").Value));
            }
            // One folder's name starts with the other's: the common folder is their parent.
            using (var p = new DelphiProject("", "foobar/A.pas", Sources.A, "foo/B.pas", Sources.B, "foo/Extra.inc", Sources.Extra))
            {
                Assert.Equal(0, Cli.Exec("--audits", p.Dproj).ExitCode);
                XElement root = XDocument.Load(p.File("P.audits.xml")).Root;
                Assert.Equal(p.Dir + "/", root.Element("project").Attribute("path").Value);
                // "foo" is a prefix of "foobar", but the expected project path is Dir itself, not
                // Dir/foo.
                Assert.Equal(new[] { "foo/B.pas", "foobar/A.pas" }, root.Elements("audit").Select(a => a.Attribute("url").Value));
            }
        }

        [Fact]
        public void MetricsReportHasAColumnPerMetricAndARowPerSubject()
        {
            using (var p = Sources.TwoUnits())
            {
                Run r = Cli.Exec("--metrics", p.Dproj);
                Assert.True(r.ExitCode == 0, r.ToString());

                XElement root = XDocument.Load(p.File("P.metrics.xml")).Root;
                // Both sides are sorted, so only the set of metric columns is compared, not their
                // order.
                Assert.Equal(new[] { "LOC", "NOM" }, root.Element("header").Elements("column").Select(c => c.Attribute("metric-id").Value).OrderBy(s => s));
                var subjects = root.Elements("subject").ToList();
                Assert.Equal(new[] { "A", "A.Second", "A.TFirst", "A.TReleaseOnly", "B", "B.TIncluded" }, subjects.Select(s => s.Attribute("fullName").Value));

                XElement a = subjects[0].Elements("metric").Single(m => m.Attribute("metric-id").Value == "LOC");
                Assert.Equal(NonBlankLines(Sources.A).ToString(), a.Attribute("value").Value);
                // Unlike the audit urls, a metrics subject's url is the absolute path of its file.
                Assert.Equal(p.File("A.pas"), subjects[0].Attribute("url").Value);
                XElement b = subjects[4].Elements("metric").Single(m => m.Attribute("metric-id").Value == "LOC");
                Assert.Equal(NonBlankLines(Sources.B).ToString(), b.Attribute("value").Value);
                Assert.True(double.Parse(b.Attribute("upperLimit").Value) > double.Parse(b.Attribute("lowerLimit").Value));

                XElement first = subjects[2].Elements("metric").Single(m => m.Attribute("metric-id").Value == "NOM");
                Assert.Equal("2", first.Attribute("value").Value);
                // TIncluded is expected to point at the include file that declares it, not at unit
                // B.
                Assert.Equal(p.File("sub/Extra.inc"), subjects[5].Attribute("url").Value);
            }
        }

        [Fact]
        public void HtmlReportsTabulateTheFindings()
        {
            using (var p = Sources.TwoUnits())
            {
                Assert.Equal(0, Cli.Exec("--audits", "--html", p.Dproj).ExitCode);
                string audits = File.ReadAllText(p.File("P.audits.html"));
                Assert.Contains("<table", audits);
                Assert.Contains("sub/B.pas", audits);
                Assert.Contains("A.Second", audits);
                // The two severities, 0 for LL and 1 for TN, are expected to show as Info and
                // Warning in the HTML table.
                Assert.Contains("<td>Info</td>", audits);
                Assert.Contains("<td>Warning</td>", audits);

                Assert.Equal(0, Cli.Exec("--metrics", "--html", p.Dproj).ExitCode);
                string metrics = File.ReadAllText(p.File("P.metrics.html"));
                Assert.Contains("<table", metrics);
                Assert.Contains("B.TIncluded", metrics);
                Assert.Contains("Number Of Methods", metrics);
            }
        }
    }
}
