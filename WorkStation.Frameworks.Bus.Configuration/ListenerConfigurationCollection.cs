/*
 * Holds one bus's listener entries from repeated listener elements. BusConfiguration registers
 * each one, and ProcessSubscribeHandle adds or replaces entries by name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 监听配置集合
    /// </summary>
    public class ListenerConfigurationCollection
        : Frameworks.Configuration.Elements.BaseConfigurationCollection<ListenerConfiguration>
    {
        #region Properties

        /// <summary>
        /// 监听配置列表
        /// </summary>
        [XmlElement("listener")]
        public List<ListenerConfiguration> ListenerConfigs
        {
            // Hands out the inherited list itself, so edits made through it persist.
            get { return _list; }
            set { _list = value; }
        }

        #endregion
    }
}
