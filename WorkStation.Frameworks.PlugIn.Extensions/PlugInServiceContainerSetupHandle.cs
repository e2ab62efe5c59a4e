/*
 * Merges a plug-in's service container configuration into the host's during global extension
 * setup. The extension value names an XML file under the plug-in's bin folder, and that file is
 * deserialized. Each item whose name the host configuration lacks is then appended, and the host's
 * service locator is rebuilt so the new items take effect. The host must already have a
 * ServiceContainerConfiguration registered, or setup fails.
 */
using System.IO;
using WorkStation.Frameworks.Configuration;
using WorkStation.Frameworks.PlugIn.SetupHandle;
using WorkStation.Frameworks.ServiceContainer;
using WorkStation.Frameworks.Core.Util;

namespace WorkStation.Frameworks.PlugIn.Extensions
{
    /// <summary>
    /// 插件中服务容器安装处理类
    /// </summary>
    public class PlugInServiceContainerSetupHandle : BasePlugInGlobalExtensionSetupHandle
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PlugInServiceContainerSetupHandle()
        {
            //设置扩展点KEY
            this.Key = ServiceContainerKey;
        }
        /// <summary>
        /// 服务容器键
        /// </summary>
        public static string ServiceContainerKey = "ServiceContainer";

        /// <summary>
        /// 服务容器插件配置节安装
        /// </summary>
        /// <param name="extension">插件扩展信息</param>
        /// <param name="plugIn">插件对象</param>
        /// <param name="context">安装上下文</param>
        protected override void SetupExtension(PlugInExtension extension, BasePlugIn plugIn, InstallContext context)
        {
            // Args must hold the finder under the full name of IPlugInFinder.
            var args = context.Args;
            var finder = args[typeof(IPlugInFinder).FullName] as IPlugInFinder;
            // Unlike the custom configuration handles, the file name comes from the extension's
            // Value, not from an XML attribute.
            var configFile = finder.PlugInFolder + "\\" + plugIn.Descriptor.BinPath + "\\" + extension.Value;
            if (!File.Exists(configFile))
            {
                throw new PlugInException(string.Format("服务容器配置文件找不到，请检查插件的配置文件中的附加内容配置节中KEY【{0}】中设置的路径是否正确",this.Key));
            }
            ServiceContainerConfiguration configFromFile;
            //加载服务容器配置文件中的配置信息
            try
            {
                configFromFile =XmlUtil.DeserializeSchemaObjectFromFile<ServiceContainerConfiguration>(configFile);
            }   
            catch (System.Exception ex)
            {
                // Any deserialization failure comes out as PlugInException, with the original
                // error kept as the inner exception.
                throw new PlugInException("反序列化服务容器配置文件对象时出错，请参看内部异常。", ex);
            }
            //获取服务容器配置文件中的配置信息
            if (!ConfigurationManager.IsExists<ServiceContainerConfiguration>())
            {
                throw new PlugInException(string.Format("请在宿主平台的app.config或web.config的管理配置节中添加【{0}】的配置", typeof(ServiceContainerConfiguration).FullName));
            }
            var hostConfig = ConfigurationManager.GetConfiguration<ServiceContainerConfiguration>();
            //将服务容器配置文件中的配置信息添加到宿主中
            configFromFile.ItemConfigs.Configs.ForEach(item =>
            {
                // Existing host items win: an item whose Name is already a host key is skipped, so
                // installing the same plug-in twice adds nothing.
                if (!hostConfig.ItemConfigs.Keys.Contains(item.Name))
                {
                    hostConfig.ItemConfigs.Configs.Add(item);
                }
            });
            //重新初始化容器
            hostConfig.InitServiceLocator();
        }
    }
}
