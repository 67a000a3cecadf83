/*
 * Base for report documents: creates an XML document with a root element named "root" for the
 * given output file, encoded as UTF-8, and keeps project path, name and language for subclasses.
 * Subclasses supply the stylesheet used for HTML output.
 */
using System;
using System.Text;
using Borland.Together.InternalAPI.Util.XmlUtil;

namespace Branetec.Modeling.AuditsCLI
{
    internal abstract class XmlResult : XDocument
    {
        protected String projectPath;
        protected String projectName;
        protected String language;

        protected abstract string getReportXSL(bool includeDescription);

        public XmlResult(String filePath, String projectPath, String projectName, String language)
            : base(filePath, "root", "UTF-8")
        {
            Create();
            this.projectPath = projectPath;
            this.projectName = projectName;
            this.language = language;
        }

        /// <summary>
        /// XML output returns what Save reports; HTML output writes with the detailed stylesheet
        /// and returns false, as does any other format, which writes nothing.
        /// </summary>
        public virtual bool save(SaveFormat format)
        {
            switch (format)
            {
            case SaveFormat.XML:
                return Save();
            case SaveFormat.HTML:
                Save(getReportXSL(true), Encoding.UTF8);
                break;
            }
            return false;
        }
    }
}
