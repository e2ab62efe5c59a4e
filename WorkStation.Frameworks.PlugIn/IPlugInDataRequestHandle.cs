namespace WorkStation.Frameworks.PlugIn
{
    /// <summary>
    /// Handles data requests addressed to one plug-in by name and request type.
    /// </summary>
    public interface IPlugInDataRequestHandle
    {
        /// <summary>
        /// Request所在的插件名称。
        /// </summary>
        string PlugInName { get; set; }

        /// <summary>
        /// 请求类型的名称。
        /// </summary>
        string RequestType { get; set; }
        
        /// <summary>
        ///  Request  处理。
        /// </summary>
        PlugInDataResponse Handle(PlugInDataRequest request);
    }
}
