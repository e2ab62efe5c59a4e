/*
 * Registers a plug-in's custom configuration file with the configuration manager during global
 * extension setup. It parses the extension's XML for its Name and File attributes, builds the
 * file's path under the plug-in's bin folder, and checks that the file exists before recording it
 * under that name.
 */
using System.Xml.Linq;
using WorkStation.Frameworks.Configuration;
using WorkStation.Frameworks.PlugIn.SetupHandle;
using System.IO;

namespace WorkStation.Frameworks.PlugIn.Extensions
{
    /// <summary>
    /// 全局插件自定义配置信息安装处理类
    /// </summary>
    public class GlobalPlugInCustomConfigurationSetupHandle : BasePlugInGlobalExtensionSetupHandle
    {
        /// <summary>
        /// 插件自定义配置信息安装
        /// </summary>
        /// <param name="extension">插件扩展信息</param>
        /// <param name="plugIn">插件对象</param>
        /// <param name="context">安装上下文</param>
        protected override void SetupExtension(PlugInExtension extension, BasePlugIn plugIn, InstallContext context)
        {
            var configXml = XElement.Parse(extension.CustomConfigXml);
            var configName = configXml.Attribute("Name").Value;
            // For example, folder Plugins, BinPath Demo\bin and File a.config give
            // Plugins\Demo\bin\a.config, because the parts are joined with plain backslashes.
            var fullConfigFileName = context.GetPlugInFinder().PlugInFolder + "\\" + plugIn.Descriptor.BinPath + "\\" + configXml.Attribute("File").Value;
            if (!File.Exists(fullConfigFileName))
            {
                throw new  PlugInException(string.Format("自定义配置文件找不到，Key：{0} Path：{1}", this.Key, fullConfigFileName));
            }
            ConfigurationManager.SetConfiguration(configName, fullConfigFileName, null);
        }
    }
}
