/*
 * XML list of container entries, read from repeated container elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using WorkStation.Frameworks.Configuration.Elements;

namespace WorkStation.Frameworks.ServiceContainer
{
    public class ServiceContainerItemConfigurationCollection:BaseConfigurationCollection<ServiceContainerItemConfiguration>
    {
        /// <summary>
        /// Configs reads and writes the base _list field, so the serializer and Init's count check
        /// see one list.
        /// </summary>
        [XmlElement(ElementName = "container")]
        public List<ServiceContainerItemConfiguration> Configs
        {
            get { return _list; }
            set { _list = value; }
        }
    }
}
