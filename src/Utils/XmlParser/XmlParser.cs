/*
 * Loads an XML file and flattens every element below the root into a name-to-text dictionary,
 * which GetElement then looks values up in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Launcher.Src.Utils.XmlParser
{
    class XmlParser
    {
        public Dictionary<string, string> XmlDictionary = new Dictionary<string, string>();
        public string Node
        {
            get;
            set;
        }
        public XDocument XmlDoc
        {
            get;
            set;
        }
        public XDocument XmlFile
        {
            get;
            set;
        }
        public XmlParser(String FilePath)
        {
            XmlDoc = XDocument.Load(FilePath);
            XmlFile = XDocument.Load(FilePath);
        }
        public string GetElement(string node, string elementName)
        {
            this.ParseToDictionary(node);
            // Throws KeyNotFoundException if no element had this name.
            return XmlDictionary[elementName];
        }
        public void ParseToDictionary(string nodeName)
        {
            foreach (XElement element in XmlDoc.Root.DescendantNodes().OfType<XElement>())
            {

                // Value is the text of the element and all its descendants; a later element with
                // the same name overwrites an earlier one, and entries persist across calls.
                XmlDictionary[element.Name.ToString()] = element.Value;
            }
        }
    }
}
