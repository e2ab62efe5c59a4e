/*
 * Supplies the filter creators used by listener and publish setup. It resolves them once from the
 * service locator and caches the list in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 总线组件管理器
    /// </summary>
    public class BusConfigurationCompomentManager
    {
        private static IEnumerable<IFilterCreator> _FILTERCREATORS = null;
        /// <summary>
        /// 获取过滤器创建器集合
        /// </summary>
        public static IEnumerable<IFilterCreator> FilterCreators
        {
            get
            {
                // Only the first access resolves the creators; later reads return the cached list.
                if (_FILTERCREATORS == null)
                {
                    _FILTERCREATORS = Core.MethodPipeline<IEnumerable<IFilterCreator>>
                            .Wrap(
                                () => CommonServiceLocator.ServiceLocator.Current.GetAllInstances<IFilterCreator>())
                            .Final((args, res) =>
                            {
                                // A locator failure and an empty result both fall back to a single
                                // XmlFilterCreator, so callers get at least one creator in either
                                // case.
                                if (res.InnerException != null || res.Result.Count() == 0)
                                {
                                    res.Result = new List<IFilterCreator>() { new XmlFilterCreator() };
                                }
                            })
                            .Execute().Result.ToList();
                }

                return _FILTERCREATORS;
            }
        }
    }
}
