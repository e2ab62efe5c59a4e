/*
 * Named configuration item holding a single string read from the value attribute.
 */
using System;
using System.Xml;

namespace WorkStation.Frameworks.Configuration.Elements
{
    [Serializable]
    public class BaseValueConfiguration : BaseConfiguration
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }
}
