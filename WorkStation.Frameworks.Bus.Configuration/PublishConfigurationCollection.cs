/*
 * Holds one bus's publish entries from repeated publish elements; BusConfiguration runs each
 * entry's Configure before the listeners and subscribes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 发布配置集合
    /// </summary>
    public class PublishConfigurationCollection
        : Frameworks.Configuration.Elements.BaseConfigurationCollection<PublishConfiguration>
    {
        #region Properties

        /// <summary>
        /// 发布配置列表
        /// </summary>
        [XmlElement("publish")]
        public List<PublishConfiguration> PublishConfigs
        {
            // Returns the inherited list itself rather than a copy.
            get { return _list; }
            set { _list = value; }
        }

        #endregion
    }
}
