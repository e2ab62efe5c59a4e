/*
 * Contract for discovering plug-ins: it reads descriptor files named by PlugInDescriptorFileName
 * under PlugInFolder to produce descriptors, and builds a BasePlugIn for one descriptor from
 * supplied assemblies. PlugInManager calls GetPlugInDescriptors once at startup and hands the
 * finder to loaders.
 */
using System.Collections.Generic;
using System.Reflection;
using WorkStation.Frameworks.Core;
using WorkStation.Frameworks.PlugIn.SetupHandle;
using WorkStation.Frameworks.Configuration;
namespace WorkStation.Frameworks.PlugIn
{
    public interface IPlugInFinder
    {
        /// <summary>
        /// 插件所在的文件夹名称。
        /// </summary>
        string PlugInFolder { get; set; }

        /// <summary>
        /// 插件配置文件的名称。
        /// </summary>
        string PlugInDescriptorFileName { get; set; }

        /// <summary>
        /// 从应用程序中，查找所有的插件目录，并解析插件对象
        /// </summary>
        IEnumerable<PlugInDescriptor> GetPlugInDescriptors();

        /// <summary>
        ///  返回工具是指定的插件描述的插件对象。
        /// </summary>
        BasePlugIn GetPlugIn(PlugInDescriptor descriptor, IEnumerable<Assembly> assemblies);
    }

}
