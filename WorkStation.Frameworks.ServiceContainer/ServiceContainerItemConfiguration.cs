/*
 * One container entry from the XML configuration, adding a filePath attribute to the
 * BaseConfiguration fields.
 */
using System.Xml.Serialization;
using WorkStation.Frameworks.Configuration.Elements;

namespace WorkStation.Frameworks.ServiceContainer
{
    public class ServiceContainerItemConfiguration :BaseConfiguration
    {
        [XmlAttribute(AttributeName = "filePath")]
        public string FilePath { get; set; }
    }
}
