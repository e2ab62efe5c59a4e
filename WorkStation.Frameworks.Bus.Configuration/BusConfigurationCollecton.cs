/*
 * Holds every bus definition read from repeated bus elements under busCollection;
 * ProcessSubscribeHandle picks one from it by name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 总线配置集合
    /// </summary>
    public class BusConfigurationCollecton
        : Frameworks.Configuration.Elements.BaseConfigurationCollection<BusConfiguration>
    {
        #region Properties

        /// <summary>
        /// 总线配置节列表
        /// </summary>
        [XmlElement("bus")]
        public List<BusConfiguration> BusConfigs
        {
            // Returns the inherited list itself, so changes made through it alter the stored
            // collection.
            get { return _list; }
            set { _list = value; }
        }

        #endregion
    }
}
