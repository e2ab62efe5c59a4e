using System.Xml.Serialization;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 总线设置
    /// </summary>
    [XmlRoot(ElementName = "workstation.frameworks.bus", Namespace = "http://schemas.example/BusConfigurationSchema.xsd")]
    public class BusSettingConfiguration
    {
        #region Properties

        /// <summary>
        /// 总线配置节集
        /// </summary>
        [XmlElement("busCollection")]
        public BusConfigurationCollecton BusCollection { get; set; }

        #endregion
    }
}
