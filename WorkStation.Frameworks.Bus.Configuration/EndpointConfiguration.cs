/*
 * Turns a setting string into a bus endpoint by asking each registered address translator in turn,
 * then names the result after this entry.
 */
using System.Linq;
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 总线终结点设置
    /// </summary>
    public class EndpointConfiguration
        : Frameworks.Configuration.Elements.BaseConfiguration, IBusComponentCreator<IEndpoint>
    {
        #region Properties

        /// <summary>
        /// 终结点设置字串
        /// </summary>
        [XmlAttribute("setting")]
        public string Setting { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// 创建总线终结点
        /// </summary>
        /// <returns></returns>
        public IEndpoint CreateComponent()
        {
            // Select is lazy, so translators are called in order only until one returns a non-null
            // endpoint.
            var endpoint = BusComponmentManager.EndpointAddressTranslators.Select(v => v.TranslateToEndpoint(Setting)).FirstOrDefault(v => v != null);

            if (endpoint == null)
            {
                throw new BusConfigurationException(string.Format("没有找到对应的终结点翻译器，设置字串：{0}", Setting));
            }

            // Overwriting the name lets BusConfiguration and the builders find this endpoint by
            // its configured name.
            endpoint.Name = Name;
            return endpoint;
        }

        #endregion
    }
}
