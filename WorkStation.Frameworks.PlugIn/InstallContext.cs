/*
 * Carries named arguments through a plug-in installation, such as the finder and the assembly
 * caches, which the loader and BasePlugIn read by key. The extension method reads the finder
 * stored under the full name of IPlugInFinder.
 */
using System.Collections.Generic;

namespace WorkStation.Frameworks.PlugIn
{
    /// <summary>
    /// 插件安装上下文
    /// </summary>
    public class InstallContext
    {
        /// <summary>
        /// 获取附加参数
        /// </summary>
        public Dictionary<string, object> Args { get; set; }

        /// <summary>
        /// 初始化插件安装上下文
        /// </summary>
        public InstallContext()
        {
            this.Args = new Dictionary<string, object>();
        }
    }

    public static class InstallContextExtension
    {
        public static IPlugInFinder GetPlugInFinder(this InstallContext context)
        {
            // Throws KeyNotFoundException if no finder entry exists, and returns null if the entry
            // is not an IPlugInFinder.
            return context.Args[typeof(IPlugInFinder).FullName] as IPlugInFinder;
        }
    }
}
