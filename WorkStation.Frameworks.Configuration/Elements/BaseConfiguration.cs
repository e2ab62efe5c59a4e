/*
 * Base for XML-serialized configuration items, carrying the name attribute that IConfiguration
 * requires.
 */
using System;
namespace WorkStation.Frameworks.Configuration.Elements
{
    [Serializable]
    public class BaseConfiguration : IConfiguration
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
    }
}
