/*
 * Holds endpoint references read from repeated add elements; each entry carries only a name, which
 * listener and publish setup match against the endpoints the bus built.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 添加终结点设置集合
    /// </summary>
    public class AddEndpointConfigurationCollection 
        : Frameworks.Configuration.Elements.BaseConfigurationCollection<Frameworks.Configuration.Elements.BaseConfiguration>
    {
        #region Properties

        /// <summary>
        /// 终结点设置列表
        /// </summary>
        [XmlElement("add")]
        public List<Frameworks.Configuration.Elements.BaseConfiguration> EndpointConfigs
        {
            // Returns the inherited list itself, so additions made through it land in the
            // collection.
            get { return _list; }
            set { _list = value; }
        }

        #endregion
    }
}
