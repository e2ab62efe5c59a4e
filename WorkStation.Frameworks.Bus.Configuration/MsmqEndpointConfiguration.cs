/*
 * Builds an MSMQ endpoint from its address, transaction flag and alert threshold, with a binary
 * formatter configuration; the entry's name becomes the endpoint's name.
 */
using System.Xml.Serialization;
using WorkStation.Frameworks.Bus.Msmq;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// Msmq终结点配置
    /// </summary>
    public class MsmqEndpointConfiguration
        : BaseEndpointConfiguration, IBusComponentCreator<IEndpoint>
    {
        #region Properties

        /// <summary>
        /// 地址
        /// </summary>
        [XmlAttribute("address")]
        public string Address { get; set; }
        /// <summary>
        /// 是否需要事务
        /// </summary>
        [XmlAttribute("isNeedTransaction")]
        public bool IsNeedTransaction { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// 创建Msmq终结点
        /// </summary>
        /// <returns></returns>
        public IEndpoint CreateComponent()
        {
            // The inherited MaxMessageAlert is copied onto the endpoint, so 0 is passed when the
            // attribute was absent.
            return new MsmqEndpoint(this.Name, this.Address, this.IsNeedTransaction)
            {
                FormatterConfig = new BinaryFormatterConfiguration(),
                MaxMessageAlert = MaxMessageAlert
            };
        }

        #endregion
    }
}
