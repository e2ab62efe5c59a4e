/*
 * Narrows extension setup to one named plug-in. SetupExtension forwards to PrivateSetupExtension
 * only when PlugInName equals the plug-in's descriptor name.
 */
using System;

namespace WorkStation.Frameworks.PlugIn.SetupHandle
{
    /// <summary>
    /// 指定了指定插件使用的准备处理项
    /// </summary>
    public abstract class BasePlugInPrivateExtensionSetupHandle : BasePlugInExtensionSetupHandle, IPlugInPrivateSetupHandle
    {
        /// <summary>
        /// 获取或设置插件名称
        /// </summary>
        public string PlugInName { get; set; }

        protected override void SetupExtension(PlugInExtension extension, BasePlugIn plugIn, InstallContext context)
        {
            // PlugInName must be set, or Equals throws NullReferenceException. The comparison is
            // case-sensitive, and for other plug-ins the handle does nothing.
            if (this.PlugInName.Equals(plugIn.Descriptor.PlugInName))
            {
                this.PrivateSetupExtension(extension, plugIn, context);
            }
        }

        protected abstract void PrivateSetupExtension(PlugInExtension extension, BasePlugIn plugIn, InstallContext context);
    }
}
