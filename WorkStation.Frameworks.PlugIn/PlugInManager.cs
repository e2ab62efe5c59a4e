/*
 * Keeps process-wide plug-in state in static dictionaries. The static constructor picks a finder,
 * reads every descriptor keyed by plug-in name, and hooks AssemblyResolve so it answers from two
 * assembly caches. LoadAllPlugIn walks the descriptors by OrderIndex, optionally through a filter.
 * LoadPlugIn passes the finder and both caches to a loader through context.Args, then records the
 * loaded plug-in by name so it can be looked up by extension point.
 */
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WorkStation.Frameworks.Core;
using WorkStation.Frameworks.Configuration;

namespace WorkStation.Frameworks.PlugIn
{
    public sealed class PlugInManager
    {
        /// <summary>
        /// 获取或设置插件Dll集合
        /// Item1：插件的名称
        /// Item2：已加载的插件。
        /// </summary>
        public static Dictionary<string, BasePlugIn> PlugInCollection { get; set; }

        /// <summary>
        /// 插件配置实例
        /// </summary>
        public static Dictionary<string, PlugInDescriptor> PlugInDescriptorCollection { get; set; }

        /// <summary>
        /// Keyed by full assembly display name; consulted first by the AssemblyResolve handler.
        /// </summary>
        public static Dictionary<string, Assembly> AssemblyFullNameCache { get; set; }

        /// <summary>
        /// Keyed by simple assembly name only, so a request matches whatever version is stored
        /// here.
        /// </summary>
        public static Dictionary<string, Assembly> AssemblyNameCache { get; set; }

        /// <summary>
        /// 获取或设置插件发现对象
        /// </summary>
        public static IPlugInFinder PlugInFinder { get; set; }

        /// <summary>
        /// 获取或设置插件运行平台类型
        /// </summary>
        public static PlugInPlatformTypeEnum PlugInPlatformType { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        static PlugInManager()
        {
            // Case-insensitive check of the configuration file name; otherwise the property keeps
            // its default, Windows.
            if (AppDomain.CurrentDomain.SetupInformation.ConfigurationFile.ToUpper().Contains("WEB.CONFIG"))
                PlugInPlatformType = PlugInPlatformTypeEnum.Web;

            PlugInCollection = new Dictionary<string, BasePlugIn>();
            // If resolving IPlugInFinder from the service locator fails, the Error callback
            // substitutes DefaultPlugInFinder.
            PlugInFinder = MethodPipeline<IPlugInFinder>.Wrap(() => ServiceLocator.Current.GetInstance<IPlugInFinder>())
                          .Error((args, res) => res.Result = new DefaultPlugInFinder())
                          .Execute().Result;

            // Needs PlugInFinder set above; ToDictionary throws if two descriptors share a
            // PlugInName.
            PlugInDescriptorCollection = PlugInFinder.GetPlugInDescriptors().ToDictionary(v => v.PlugInName);

            //保存所有程序集名称，这是解决AppDomain.CurrentDomain.AssemblyResolve bug

            AssemblyFullNameCache = new Dictionary<string , Assembly>();
            AssemblyNameCache = new Dictionary<string, Assembly>();

            //用来处理获取插件引用的外部程序集位置
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                // Stays null when neither cache matches, so the handler declines and normal
                // resolution failure follows.
                Assembly assembly = null;
                if (AssemblyFullNameCache.TryGetValue(args.Name, out assembly))
                    return assembly;

                if(AssemblyNameCache.TryGetValue(new AssemblyName(args.Name).Name, out assembly))
                    return assembly;

                return assembly;
            };
        }

        /// <summary>
        /// 发现所有的插件程序集并载入到内存中。
        /// </summary>
        public static void LoadAllPlugIn(InstallContext context, Func<PlugInDescriptor, PlugInDescriptor> filter = null)
        {
            // Descriptors are loaded in ascending OrderIndex; a filter returning null skips that
            // descriptor.
            PlugInDescriptorCollection.Values.OrderBy(v => v.OrderIndex).ToList()
            .ForEach(v => 
            {
                if(filter != null)
                    LoadPlugIn(context, filter(v));
                else
                    LoadPlugIn(context, v);
            });
        }

        public static void LoadPlugIn(InstallContext context, PlugInDescriptor descriptor)
        {
            // Null or disabled descriptors are ignored silently.
            if (descriptor == null || !descriptor.Enabled)
                return;

            // Shared objects reach the loader only through these context.Args keys.
            context.Args[typeof(IPlugInFinder).FullName] = PlugInFinder;

            context.Args["AssemblyFullNameCache"] = AssemblyFullNameCache;
            context.Args["AssemblyNameCache"] = AssemblyNameCache;
            
            // The loader is resolved again on every call, with DefaultPlugInLoader as fallback.
            var loader = MethodPipeline<IPlugInLoader>.Wrap(()=>ServiceLocator.Current.GetInstance<IPlugInLoader>())
                        .Error((args, res)=>res.Result = new DefaultPlugInLoader())
                        .Execute().Result;

            var pi = loader.LoadPlugIn(context, descriptor);
            
            // Dictionary.Add throws if a plug-in with the same name is already loaded.
            PlugInCollection.Add(pi.Descriptor.PlugInName, pi);
        }

        /// <summary>
        /// DES:更具扩展点名称获取插件。
        /// </summary>
        public static IEnumerable<BasePlugIn> GetPlugInByExtensionPoint(string extensionPoint)
        {
            // Lazy query: it re-reads PlugInCollection each time it is enumerated.
            return PlugInCollection.Values.Where(plugIn => plugIn.Descriptor.GetExtension(extensionPoint) != null);
        }

        /// <summary>
        /// 插件平台类型
        /// </summary>
        public enum PlugInPlatformTypeEnum
        {
            Windows,
            Web
        }
    }
}
