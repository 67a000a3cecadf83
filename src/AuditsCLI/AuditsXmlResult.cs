/*
 * Builds an audit report document from a list of audit messages and saves it through the base
 * XmlResult, either as XML or with an XSL stylesheet applied. fill clears the document and writes
 * header, severity and docs sections with localized labels. It then calls process to compute
 * basePath, the deepest folder shared by the messages' files, and writes a project node and one
 * node per message. AddNode stores each file path relative to basePath and recurses into
 * sub-messages. The order matters: process must run before any message node is added, because
 * AddNode reads basePath.
 */
using System;
using System.Text;
using System.IO;
using com.borland.sapient.core.plugin.audit;
using Borland.Together.InternalAPI.Util;
using Borland.Together.InternalAPI.Util.XmlUtil;
using Branetec.Modeling.AuditsCLI.QA.Core.Registry;
using Branetec.Modeling.AuditsCLI.QA.AuditView;
using Branetec.Modeling.AuditsCLI.Resources;
using System.Collections.Generic;

namespace Branetec.Modeling.AuditsCLI
{
    internal class AuditsXmlResult : XmlResult
    {
        /// <summary>
        /// Common parent folder of the messages' files, ending in a directory separator, or empty
        /// when the files share no folder or none has a path; recomputed on each fill.
        /// </summary>
        private String basePath = String.Empty;

        public AuditsXmlResult(String filePath, String projectPath, String projectName, String language)
            : base(filePath, projectPath, projectName, language)
        {

        }

        /// <summary>
        /// Returns a file URL to a stylesheet under the QA application home, built with backslash
        /// separators; the flag picks url_report.xsl over simple_report.xsl.
        /// </summary>
        protected override string getReportXSL(bool includeDescription)
        {
            if (!includeDescription)
                return "file://" + FolderGate.GetInstance().GetQAApplicationHome() + @"\transform\simple_report.xsl";
            return "file://" + FolderGate.GetInstance().GetQAApplicationHome() + @"\transform\url_report.xsl";
        }

        public void fill(List<IAuditMessage> items)
        {
            // Clearing first lets fill be called again on the same result without piling a second
            // report onto the first.
            base.Clear();


            XDocNode node;
            
            // Column labels for the report: each child element names one column and carries its
            // localized title.
            node = Root.AddNode("header");
            node.SetAttribute("title", QAResources.GetString("audit.save.list.title", projectName));
            XDocNode subnode;
            subnode = node.AddNode("abbr");
            subnode.SetAttribute("name", QAResources.GetString("audit.save.list.column.abbr"));
            subnode = node.AddNode("severity");
            subnode.SetAttribute("name", QAResources.GetString("audit.save.list.column.severity"));
            subnode = node.AddNode("text");
            subnode.SetAttribute("name", QAResources.GetString("audit.save.list.column.text"));
            subnode = node.AddNode("resource");
            subnode.SetAttribute("name", QAResources.GetString("audit.save.list.column.resource"));
            subnode = node.AddNode("file");
            subnode.SetAttribute("name", QAResources.GetString("audit.save.list.column.file"));
            subnode = node.AddNode("line");
            subnode.SetAttribute("name", QAResources.GetString("audit.save.list.column.line"));

            // Localized names for the four severity levels, Info through Fatal, under the ids id0
            // to id3.
            node = Root.AddNode("severity");
            subnode = node.AddNode("id0");
            subnode.SetAttribute("name", QAResources.GetString("audit.severity.Info"));
            subnode = node.AddNode("id1");
            subnode.SetAttribute("name", QAResources.GetString("audit.severity.Warning"));
            subnode = node.AddNode("id2");
            subnode.SetAttribute("name", QAResources.GetString("audit.severity.Error"));
            subnode = node.AddNode("id3");
            subnode.SetAttribute("name", QAResources.GetString("audit.severity.Fatal"));
            
            node = Root.AddNode("docs");
            // Hands the report the application home as a file URL.
            node.SetAttribute("path", "file://" + FolderGate.GetInstance().GetQAApplicationHome());

            // Must run here: it sets basePath, which the project node and every AddNode call below
            // read.
            process(items);

            node = Root.AddNode("project");
            node.SetAttribute("path", basePath);
            node.SetAttribute("language", language);
            // A null entry in items adds nothing, because AddNode returns null for it.
            for (int i = 0; i < items.Count; i++)
            {
                AddNode(Root, items[i], basePath, language);
            }
        }

        /// <summary>
        /// Narrows basePath to the longest common folder of all message files. Example: a first
        /// file C:\p\a\x.cs sets C:\p\a; a next file C:\p\b\y.cs fails the prefix test, so the loop
        /// walks up to C:\p, which passes; the result is C:\p\ once the separator is added. A
        /// message that throws is skipped by the empty catch.
        /// </summary>
        private void process(List<IAuditMessage> items)
        {
            this.basePath = string.Empty;
            bool first = true;
            items.ForEach(delegate(IAuditMessage iam)
            {
                try
                {
                    // Messages with an empty file path are skipped and do not narrow the prefix.
                    if (iam.Position.FilePath != String.Empty)
                    {
                        string filepath = Path.GetDirectoryName(iam.Position.FilePath);
                        // The first file with a path seeds basePath with its own folder; later
                        // files can only shorten it.
                        if (first)
                        {
                            basePath = filepath;
                            first = false;
                        }
                        // Walks up one folder at a time until it is a whole-folder prefix of the
                        // file's folder; past a drive root there is no common parent, so basePath
                        // becomes empty and stays so.
                        while (basePath.Length > 0 && !(filepath + Path.DirectorySeparatorChar).StartsWith(basePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar))
                        {
                            // Parent is null at a drive root, which ends the walk with an empty
                            // basePath.
                            DirectoryInfo di = new DirectoryInfo(basePath);
                            basePath = di.Parent == null ? String.Empty : di.Parent.FullName;
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
            // The trailing separator makes AddNode's Substring drop it too, e.g. C:\p\ cut from
            // C:\p\a\x.cs leaves a\x.cs.
            if (basePath.Length > 0 && basePath[basePath.Length - 1] != Path.DirectorySeparatorChar)
            {
                basePath += Path.DirectorySeparatorChar;
            }
        }
        /// <summary>
        /// Adds one message as a child of xmlParent and returns it, or null for a null message.
        /// Each attribute is written in its own try block, so a property that throws leaves out
        /// only that attribute and the rest are still written.
        /// </summary>
        private XDocNode AddNode(XDocNode xmlParent, IAuditMessage AuditMessage, String basePath, String lang)
        {
            if (AuditMessage == null)
            {
                return null;
            }

            XDocNode node = xmlParent.AddNode(AuditListItemFormat.NODE_NAME);

            // ID attribute
            String analyzerId = null;
            try
            {
                if (AuditMessage.Analyzer != null)
                {
                    analyzerId = AuditMessage.Analyzer.Id;
                    node.SetAttribute(AuditListItemFormat.AUDIT_ID, analyzerId);
                    node.SetAttribute(AuditListItemFormat.INSPECTOR, Opener.getInspectorPath(AuditMessage.Analyzer));
                }
            }
            catch { }

            // Message attribute
            try
            {
                node.SetAttribute(AuditListItemFormat.MESSAGE, AuditMessage.getMessage());
            }
            catch { }

            // Severity
            try
            {
                // Concatenating with String.Empty turns the severity into its string form.
                node.SetAttribute(AuditListItemFormat.SEVERITY, String.Empty + AuditMessage.Severity);
            }
            catch { }

            // Model element
            try
            {
                if(AuditMessage.Position != null)
                {
                    node.SetAttribute(AuditListItemFormat.RESOURCE, AuditMessage.Position.ScopeName);
                }
            }
            catch { }

            // Location
            try
            {
                string filePath = null;
                if (AuditMessage.Position != null)
                {
                    filePath = AuditMessage.Position.FilePath;
                }
                if (filePath == null)
                {
                    filePath = String.Empty;
                }
                // A path is cut only when basePath is set and the path is longer than it;
                // otherwise the full path is written, e.g. every path when the files share no
                // folder.
                if (basePath.Length > 0 && filePath.Length > basePath.Length)
                {
                    node.SetAttribute(AuditListItemFormat.URL, filePath.Substring(basePath.Length));
                }
                else
                {
                    node.SetAttribute(AuditListItemFormat.URL, filePath);
                }
            }
            catch { }

            // Pos
            try
            {
                // A negative StartLine means no position, and then the line and both offsets are
                // all left out.
                if (AuditMessage.Position != null && AuditMessage.Position.StartLine >= 0)
                {
                    node.SetAttribute(AuditListItemFormat.LINE, "" + AuditMessage.Position.StartLine);
                    node.SetAttribute(AuditListItemFormat.START_OFFSET, "" + AuditMessage.Position.StartOffset);
                    node.SetAttribute(AuditListItemFormat.END_OFFSET, "" + AuditMessage.Position.EndOffset);
                }
            }
            catch { }
            // Submessages
            if (AuditMessage.SubMessages != null)
            {
                // Sub-messages nest under this message's node with the same basePath; this loop is
                // outside any try, so an exception here reaches the caller.
                foreach (IAuditMessage m in AuditMessage.SubMessages)
                {
                    AddNode(node, m, basePath, lang);
                }
            }
            return node;
        }
    }
}
