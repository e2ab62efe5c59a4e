/*
 * Contract that turns one descriptor into a loaded BasePlugIn, given the shared InstallContext.
 */
using WorkStation.Frameworks.PlugIn.SetupHandle;
using WorkStation.Frameworks.Configuration;
namespace WorkStation.Frameworks.PlugIn
{
    public interface IPlugInLoader
    {
        /// <summary>
        /// 插件的载入。
        /// </summary>
        BasePlugIn LoadPlugIn(InstallContext context, PlugInDescriptor descriptor);
    }
}
