// Stand-in for the IDE's report writer (Borland.Together.InternalAPI.Util.XmlUtil): an XML
// document written to a file as XML, or as HTML through an XSL file.
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace Borland.Together.InternalAPI.Util.XmlUtil
{
    /// <summary>An element of an XDocument.</summary>
    public class XDocNode
    {
        private readonly XmlElement element;

        internal XDocNode(XmlElement element)
        {
            this.element = element;
        }

        /// <summary>Appends a child element with the given name and returns it.</summary>
        public XDocNode AddNode(string name)
        {
            XmlElement child = element.OwnerDocument.CreateElement(name);
            element.AppendChild(child);
            return new XDocNode(child);
        }

        /// <summary>Sets an attribute of this element.</summary>
        public void SetAttribute(string name, string value)
        {
            element.SetAttribute(name, value);
        }
    }

    /// <summary>An XML document with one root element, saved to its file.</summary>
    public class XDocument
    {
        private readonly string filePath;
        private readonly string rootName;
        private readonly string encoding;
        private XmlDocument doc;

        public XDocument(string filePath, string rootName, string encoding)
        {
            this.filePath = filePath;
            this.rootName = rootName;
            this.encoding = encoding;
        }

        /// <summary>The root element; set by Create.</summary>
        public XDocNode Root { get; private set; }

        /// <summary>Makes the empty document holding only its root element.</summary>
        public void Create()
        {
            doc = new XmlDocument();
            XmlElement root = doc.CreateElement(rootName);
            doc.AppendChild(root);
            Root = new XDocNode(root);
        }

        /// <summary>Removes everything below the root element.</summary>
        public void Clear()
        {
            doc.DocumentElement.RemoveAll();
        }

        /// <summary>Writes the document as XML to the file in its encoding; false on failure.</summary>
        public bool Save()
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.GetEncoding(encoding);
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(filePath, settings))
                {
                    doc.Save(writer);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes to the file what the XSL file ("file://" and a path) makes of the document, in
        /// the given encoding; false on failure.
        /// </summary>
        public bool Save(string xslPath, Encoding encoding)
        {
            try
            {
                string path = xslPath;
                if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring("file://".Length);
                }
                path = path.Replace('\\', Path.DirectorySeparatorChar);
                XslCompiledTransform xslt = new XslCompiledTransform();
                using (XmlReader reader = XmlReader.Create(File.OpenRead(path)))
                {
                    xslt.Load(reader);
                }
                using (StreamWriter writer = new StreamWriter(filePath, false, encoding))
                {
                    xslt.Transform(doc, null, writer);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
