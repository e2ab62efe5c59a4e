/*
 * Holds one bus's endpoint definitions from repeated endpoint elements. BusConfiguration turns
 * each into an endpoint, and ProcessSubscribeHandle adds or updates entries in it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 终结点设置集合
    /// </summary>
    public class EndpointConfigurationCollection
        : Frameworks.Configuration.Elements.BaseConfigurationCollection<EndpointConfiguration>
    {
        #region Properties

        /// <summary>
        /// 终结点设置列表
        /// </summary>
        [XmlElement("endpoint")]
        public List<EndpointConfiguration> EndpointConfigs
        {
            get { return _list; }
            set { _list = value; }
        }

        #endregion
    }
}
