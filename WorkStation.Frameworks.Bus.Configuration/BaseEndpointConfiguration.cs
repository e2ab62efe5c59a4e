/*
 * Base for endpoint settings that adds a message-count alert threshold, read from the
 * maxMessageAlert attribute.
 */
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 基类终结点配置
    /// </summary>
    public class BaseEndpointConfiguration
        : Frameworks.Configuration.Elements.BaseConfiguration
    {
        #region Properties

        /// <summary>
        /// 消息数警报值
        /// </summary>
        [XmlAttribute("maxMessageAlert")]
        public int MaxMessageAlert { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// 初始化基类终结点配置实例
        /// </summary>
        public BaseEndpointConfiguration()
        {
            // XmlSerializer runs this constructor before it applies attributes, so 0 remains when
            // the attribute is absent.
            this.MaxMessageAlert = 0;
        }

        #endregion

    }
}
