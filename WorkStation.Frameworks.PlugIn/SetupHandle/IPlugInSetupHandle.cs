using System;
using WorkStation.Frameworks.PlugIn.SetupHandle;

using WorkStation.Frameworks.Configuration;
namespace WorkStation.Frameworks.PlugIn.SetupHandle
{
    /// <summary>
    /// Setup handle run against a loaded plug-in; Index gives its position among handles.
    /// </summary>
    public interface IPlugInSetupHandle
    {
        /// <summary>
        /// 获取或设置索引号
        /// </summary>
        int Index { get; set; }

        /// <summary>
        /// 初始化，装载配置。
        /// </summary>
        /// <param name="plugIn">插件对象</param>
        void Setup(BasePlugIn plugIn, InstallContext context);
    }

    /// <summary>
    /// Setup handle bound to the single plug-in named by PlugInName.
    /// </summary>
    public interface IPlugInPrivateSetupHandle:IPlugInSetupHandle
    {
        string PlugInName { get; set; }
    }

    /// <summary>
    /// Setup handle run for every plug-in, before the private ones.
    /// </summary>
    public interface IPlugInGlobalSetupHandle : IPlugInSetupHandle
    {
    }
}
