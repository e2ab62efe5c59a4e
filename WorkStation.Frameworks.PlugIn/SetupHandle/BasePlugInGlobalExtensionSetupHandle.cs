namespace WorkStation.Frameworks.PlugIn.SetupHandle
{
    /// <summary>
    /// 全局插件准备处理项
    /// </summary>
    public abstract class BasePlugInGlobalExtensionSetupHandle : BasePlugInExtensionSetupHandle, IPlugInGlobalSetupHandle
    {
    }
}
