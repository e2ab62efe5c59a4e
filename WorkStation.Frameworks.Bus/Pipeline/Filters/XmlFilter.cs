/*
 * Matches a message only when it is a string holding well-formed XML in which each XPath
 * expression selects at least one node. With an empty XPath array, any well-formed XML string
 * matches.
 */
using System;
using System.Xml;

namespace WorkStation.Frameworks.Bus.Pipeline.Filters
{
    public class XmlFilter : IFilter
    {
        public string[] XPath { get; set; }

        #region IFilter 成员

        public bool IsMatched(Object msg)
        {
            if (!(msg is string))
            {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            // Stops external resources referenced by the document from being fetched during
            // loading.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(msg.ToString());
            }
            catch (Exception)
            {
                return false;
            }

            XmlNodeList nodelist;

            foreach (string xpath in XPath)
            {
                nodelist = doc.SelectNodes(xpath);
                if (nodelist == null || nodelist.Count == 0) return false;
            }

            return true;
        }

        #endregion
    }
}
