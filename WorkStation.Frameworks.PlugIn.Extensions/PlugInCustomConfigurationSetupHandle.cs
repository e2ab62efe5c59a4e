/*
 * Registers a custom configuration file the same way as the global handle, but as a private
 * extension setup. The extension's XML supplies the Name and File attributes, the file is looked
 * up under the plug-in's bin folder, and a missing file raises PlugInException before anything is
 * registered.
 */
using System.IO;
using System.Xml.Linq;
using WorkStation.Frameworks.Configuration;
using WorkStation.Frameworks.PlugIn.SetupHandle;


namespace WorkStation.Frameworks.PlugIn.Extensions
{
    /// <summary>
    /// 自定义配置信息安装处理类
    /// </summary>
    public class PlugInCustomConfigurationSetupHandle : BasePlugInPrivateExtensionSetupHandle
    {
        protected override void PrivateSetupExtension(PlugInExtension extension, BasePlugIn plugIn, InstallContext context)
        {
            var configXml = XElement.Parse(extension.CustomConfigXml);
            var configName = configXml.Attribute("Name").Value;
            var fullConfigFileName = context.GetPlugInFinder().PlugInFolder + "\\" + plugIn.Descriptor.BinPath + "\\" + configXml.Attribute("File").Value;
            if (!File.Exists(fullConfigFileName))
            {
                throw new PlugInException(string.Format("自定义配置文件找不到，Key：{0} Path：{1}", this.Key, fullConfigFileName));
            }
            ConfigurationManager.SetConfiguration(configName, fullConfigFileName, null);
        }
    }
}
