/*
 * Holds MSMQ endpoint entries read from repeated msmqEndpoint elements, kept in the list inherited
 * from the base collection.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// Msmq终结点配置集合
    /// </summary>
    public class MsmqEndpointConfigurationCollection
        : Frameworks.Configuration.Elements.BaseConfigurationCollection<MsmqEndpointConfiguration>
    {
        #region Properties

        /// <summary>
        /// Msmq终结点配置列表
        /// </summary>
        [XmlElement("msmqEndpoint")]
        public List<MsmqEndpointConfiguration> MsmqEndpointConfigs
        {
            // Returns that inherited list itself, so changes made through it are kept.
            get { return _list; }
            set { _list = value; }
        }

        #endregion
    }
}
