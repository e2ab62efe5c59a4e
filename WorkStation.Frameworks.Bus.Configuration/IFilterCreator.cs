using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Filters;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// filter 的配置生成器
    /// </summary>
    public interface IFilterCreator
    {
        /// <summary>
        /// 判断该配置字符能否转换
        /// </summary>
        bool CanTranslate(string config);

        /// <summary>
        /// 配置字符串转换为Filter
        /// </summary>
        IFilter CreatorFilter(string config);

        /// <summary>
        /// 判断该filter是否可以转换为配置字符串
        /// </summary>
        bool CanTranslateToConfigString(IFilter filter);

        /// <summary>
        /// 根据指定的过滤器生成配置字符串
        /// </summary>
        string CreateConfigString(IFilter filter);
    }
}
