/*
 * Base for setup handles that act on a single extension point named by Key. Setup finds the first
 * matching extension in the plug-in's descriptor and skips plug-ins that do not declare it. It
 * rejects an entry with neither a value nor custom XML, then hands the entry to the subclass's
 * SetupExtension.
 */
using System;
using System.Linq;
using WorkStation.Frameworks.Core;

namespace WorkStation.Frameworks.PlugIn.SetupHandle
{
    /// <summary>
    /// 插件扩展基础安装处理
    /// </summary>
    public abstract class BasePlugInExtensionSetupHandle : IPlugInSetupHandle
    {
        /// <summary>
        /// 获取或设置扩展主键
        /// </summary>
        public string Key { get; set; }

        public int Index { get; set; }

        public void Setup(BasePlugIn plugIn, InstallContext context)
        {
            // The comparison is case-sensitive, and only the first entry for Key is handled.
            var extension = plugIn.Descriptor.Extensions.FirstOrDefault(v => v.ExtensionPoint.Equals(this.Key));

            if (extension == null) return;

            // An extension that is present but empty is treated as a configuration error, not
            // skipped.
            if (string.IsNullOrEmpty(extension.Value) && string.IsNullOrEmpty(extension.CustomConfigXml))
            {
                throw new PlugInException(string.Format("扩展配置KEY【{0}】的值和自定义配置值都为空", this.Key));
            }

            SetupExtension(extension, plugIn, context);
        }

        protected abstract void SetupExtension(PlugInExtension extension, BasePlugIn plugIn, InstallContext context);
    }
}
