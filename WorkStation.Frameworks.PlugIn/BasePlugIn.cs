/*
 * Turns a plug-in's descriptor and loaded assemblies into a running plug-in and routes data
 * requests to handlers picked from the service locator. Install first merges the connection
 * strings from the plug-in's own config file into the application-wide collection. It then runs
 * every global setup handle and after that the private setup handles whose PlugInName matches this
 * plug-in, each group sorted by Index. ConnectToPlugIn answers a request with the first registered
 * request handle whose RequestType and PlugInName both match. If none matches, it returns a
 * response carrying an error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using WorkStation.Frameworks.Core;
using WorkStation.Frameworks.PlugIn.SetupHandle;
using CommonServiceLocator;

namespace WorkStation.Frameworks.PlugIn
{
    /// <summary>
    /// 插件接口
    /// </summary>
    public class BasePlugIn : IInstall
    {
        /// <summary>
        /// 获取或设置本插件单独的配置
        /// </summary>
        public System.Configuration.Configuration Config { get; set; }
        /// <summary>
        /// 获取或设置插件的描述对象
        /// </summary>
        public PlugInDescriptor Descriptor { get; set; }
        /// <summary>
        /// 获取或设置插件的程序集
        /// </summary>
        public Assembly[] Assemblies { get; set; }
        #region IInstall 成员

        /// <summary>
        /// The explicit interface entry point lets callers install through IInstall while
        /// subclasses override the protected Install. Every failure leaves here as a
        /// PlugInException.
        /// </summary>
        void IInstall.Install(InstallContext context)
        {
            try
            {
                this.Install(context);
            }
            catch (Exception ex)
            {
                // throw keeps the stack trace of the existing PlugInException.
                if (ex is PlugInException) throw;

                // Any other exception is wrapped, so callers need to catch only PlugInException.
                throw new PlugInException("插件安装异常，详见内部异常", ex);
            }
        }

        #endregion

        public PlugInDataResponse ConnectToPlugIn(PlugInDataRequest request)
        {
            // All handles are asked for on each call and none are cached. If several handles match
            // both RequestType and PlugInName, only the first in locator order is used.
            var listener = MethodPipeline<IEnumerable<IPlugInDataRequestHandle>>
                                    .Wrap(() => ServiceLocator.Current.GetAllInstances<IPlugInDataRequestHandle>())
                                    .Final((args, res) => res.Result = res.Result.Count() == 0 ? new List<IPlugInDataRequestHandle>() : res.Result)
                                    .Execute().Result.FirstOrDefault(v => v.RequestType.Equals(request.RequestType) 
                                                                       && v.PlugInName.Equals(this.Descriptor.PlugInName));

            // A missing handle does not throw. The caller sees HasException as true because Error
            // is no longer empty.
            if (listener == null)
            {
                return new PlugInDataResponse
                {
                    Error = "没有找到相关请求的处理对象"
                };
            }

            // The handle's response is returned as it is, so its Error and Result are whatever the
            // handle set.
            return listener.Handle(request);
        }

        /// <summary>
        /// 安装插件
        /// </summary>
        protected virtual void Install(InstallContext context)
        {
            // The context must hold the finder under the full name of IPlugInFinder, or the
            // Dictionary indexer throws KeyNotFoundException. The finder is only used to build the
            // config file path.
            var finder = context.Args[typeof (IPlugInFinder).FullName] as IPlugInFinder;

            //允许写入连接字符串
            var type = ConfigurationManager.ConnectionStrings.GetType().BaseType;
            // Connection strings from the application configuration are read-only; the private
            // flag on the base collection type is cleared to allow adding entries. Mono's
            // collection has no such field (and is writable), so a missing field is skipped.
            var field = type.GetField("bReadOnly", BindingFlags.NonPublic | BindingFlags.Instance |
                                                   BindingFlags.GetField | BindingFlags.ExactBinding);
            if (field != null) field.SetValue(ConfigurationManager.ConnectionStrings, false);

            try
            {
                // Without a ConfigFileName, Config stays unset and no connection strings are
                // merged.
                if (!string.IsNullOrEmpty(this.Descriptor.ConfigFileName))
                {
                    ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                    // The path is plain concatenation, so BinPath must bring its own leading
                    // separator. For example, folder C:\app\PlugIns, BinPath \Sales\bin and file
                    // Sales.config give C:\app\PlugIns\Sales\bin\Sales.config.
                    fileMap.ExeConfigFilename = finder.PlugInFolder + Descriptor.BinPath + @"\" + Descriptor.ConfigFileName;
                    this.Config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                    // Plug-in connection strings are merged into the global collection; a name already
                    // present makes Add throw.
                    this.Config.ConnectionStrings.ConnectionStrings.Cast<ConnectionStringSettings>().ToList().ForEach(ConfigurationManager.ConnectionStrings.Add);
                }
            }
            finally
            {
                // Read-only is restored, also when Add throws, so the rest of the application sees the usual behaviour.
                if (field != null) field.SetValue(ConfigurationManager.ConnectionStrings, true);
            }

            //全局安装处理
            try
            {
                // Global handles run for every plug-in in ascending Index order. OrderBy is
                // stable, so handles with equal Index keep their locator order. A PlugInException
                // thrown by a handle is wrapped too.
                ServiceLocator.Current.GetAllInstances<IPlugInGlobalSetupHandle>().OrderBy(v => v.Index).ToList().ForEach(v => v.Setup(this, context));
            }
            catch (Exception ex)
            {
                throw new PlugInException("插件全局安装处理异常，具体请参照内部异常。", ex);
            }

            //私有安装处理
            try
            {
                // Private handles run only after all global ones, and only those whose PlugInName
                // equals this descriptor's name, compared case-sensitively.
                ServiceLocator.Current.GetAllInstances<IPlugInPrivateSetupHandle>().Where(v => v.PlugInName.Equals(this.Descriptor.PlugInName)).OrderBy(v => v.Index).ToList().ForEach(v => v.Setup(this, context));
            }
            catch(Exception ex)
            {
                throw new PlugInException("插件私有安装处理异常，具体参照内部异常。", ex);
            }
        }
    }

    /// <summary>
    /// RequestType selects the handler. Args starts empty, so callers can add entries without a
    /// null check.
    /// </summary>
    public class PlugInDataRequest
    {
        public string RequestType { get; set; }
        public string From { get; set; }
        public Dictionary<string, object> Args { get; set; }

        public PlugInDataRequest()
        {
            this.Args = new Dictionary<string, object>();
        }
    }

    public class PlugInDataResponse
    {
        public Dictionary<string, object> Result { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// Error starts as an empty string, so any other value counts as an error, null included.
        /// </summary>
        public bool HasException { get { return this.Error != string.Empty; } }

        public PlugInDataResponse()
        {
            this.Result = new Dictionary<string, object>();
            this.Error = string.Empty;
        }
    }
}
