// Stand-in for the IDE's report writer (Borland.Together.InternalAPI.Util.XmlUtil): an XML
// document written to a file as XML, or as HTML through an XSL file.
using System;
using System.Text;

namespace Borland.Together.InternalAPI.Util.XmlUtil
{
    public class XDocNode
    {
        public XDocNode AddNode(string name)
        {
            throw new NotImplementedException();
        }

        public void SetAttribute(string name, string value)
        {
            throw new NotImplementedException();
        }
    }

    public class XDocument
    {
        public XDocument(string filePath, string rootName, string encoding)
        {
        }

        public XDocNode Root { get; private set; }

        public void Create()
        {
        }

        public void Clear()
        {
        }

        public bool Save()
        {
            throw new NotImplementedException();
        }

        public bool Save(string xslPath, Encoding encoding)
        {
            throw new NotImplementedException();
        }
    }
}
