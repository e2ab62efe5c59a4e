/*
 * Creates a child AppDomain with shadow copying turned on, places a remoting proxy inside it, and
 * forwards assembly loading and method calls to that proxy, so the code runs in the child domain
 * and is released by unloading it. Either constructor builds the domain and the proxy, then renews
 * the proxy's lease. After that, the loader only delegates to the proxy. UnLoad unloads the domain
 * and nulls the field that CurrentAppDomainState reads, so the loader cannot be used again
 * afterwards.
 */
using System;
using System.IO;

namespace WorkStation.Frameworks.Core
{
    public class AppDomainLoader
    {
        public enum AppDomainState
        {
            Run,
            Upload
        }
        /// <summary>
        /// 当前AppDomian状态
        /// </summary>
        public AppDomainState CurrentAppDomainState
        {
            get 
            {
                // The state comes only from whether the domain reference is set, and UnLoad nulls
                // it, so after unloading this reports Upload.
                if ( _appDomain == null )
                {
                    return AppDomainState.Upload;
                }
                else
                {
                    return AppDomainState.Run;
                }
            }
        }

        /// <summary>
        /// 当前AppDomian名称
        /// </summary>
        public string CurrentAppDomainName
        {
            // Reads the domain directly, so after UnLoad this throws NullReferenceException.
            get { return _appDomain.FriendlyName; }
        }

        protected AppDomain _appDomain;

        /// <summary>
        /// 当前AppDomian
        /// </summary>
        public AppDomain CurrentAppDomain
        {

            get { return _appDomain; }
        }

        protected AppDomainProxy _appDomainProxy;

        /// <summary>
        /// 当前AppDomian下的AppDomainProxy实例
        /// </summary>
        public AppDomainProxy CurrentAppDomainProxy
        {
            get { return _appDomainProxy; }
        }

        /// <summary>
        /// 初始化AppDomianLoader
        /// </summary>
        /// <param name="domainName">AppDomian名称</param>
        /// <param name="assemblyPath">AppDomian的执行目录</param>
        /// <param name="privateBinPath">私有程序路径</param>
        public AppDomainLoader(string domainName, string assemblyPath, string privateBinPath)
        {
            // ApplicationBase and ShadowCopyDirectories both point at assemblyPath, so assemblies
            // probed there are loaded from shadow copies and the files on disk stay replaceable
            // while the domain runs.
            AppDomainSetup setup = new AppDomainSetup();
            //应用程序基目录
            setup.ApplicationBase = assemblyPath;
            //AppDomain名称
            setup.ApplicationName = domainName;
            //是否启用Shadow Copy机制
            setup.ShadowCopyFiles = "true";
            //需要Shadow Copy的目录
            setup.ShadowCopyDirectories = assemblyPath;
            //程序集在多个AppDomain间共享
            setup.LoaderOptimization = LoaderOptimization.MultiDomain;

            // Shadow copies go under a CachePath subfolder of privateBinPath; for example,
            // privateBinPath "plugins" gives the cache "plugins\CachePath".
            setup.CachePath = Path.Combine(privateBinPath, "CachePath");
            //设置私有文件目录
            setup.PrivateBinPath = privateBinPath;

            // The child domain is given a new Evidence object built from the calling domain's
            // evidence.
            _appDomain = AppDomain.CreateDomain(domainName,
                new System.Security.Policy.Evidence(AppDomain.CurrentDomain.Evidence),
                setup);

            // The proxy type name is fixed, so this assembly must be resolvable from the child's
            // base or private bin path; a created object that is not an AppDomainProxy becomes
            // null through the as cast.
            _appDomainProxy = _appDomain.CreateInstanceAndUnwrap(
                "WorkStation.Frameworks.Core",
               "WorkStation.Frameworks.Core.AppDomainProxy") as AppDomainProxy;
            //延长对象寿命
            System.Runtime.Remoting.Lifetime.ILease lease = (System.Runtime.Remoting.Lifetime.ILease)this._appDomainProxy.GetLifetimeService();
            // Renews the remoting lease by a span of more than 9999 days, so lease expiry does not
            // reclaim the proxy while the loader holds it.
            lease.Renew(new TimeSpan(9999, 9999, 9999, 9999, 9999));
        }

        /// <summary>
        /// 初始化AppDomianLoader（泛用）
        /// </summary>
        /// <param name="domainName">AppDomian名称</param>
        /// <param name="shadowCopyDirectories">AppDomian的执行目录</param>
        /// <param name="assemblyName">代理类所在程序集名称</param>
        /// <param name="appDomainProxyType">代理类型</param>
        /// <param name="args">代理类的构造函数参数</param>
        public AppDomainLoader(string domainName,
            string shadowCopyDirectories,
            string assemblyName,
            string appDomainProxyType,
            params object[] args)
        {
            AppDomainSetup setup = new AppDomainSetup();
            //应用程序基目录
            setup.ApplicationBase = shadowCopyDirectories;
            //AppDomain名称
            setup.ApplicationName = domainName;
            //是否启用Shadow Copy机制
            setup.ShadowCopyFiles = "true";
            //需要Shadow Copy的目录
            setup.ShadowCopyDirectories = shadowCopyDirectories;
            //程序集在多个AppDomain间共享
            setup.LoaderOptimization = LoaderOptimization.MultiDomain;

            // Unlike the first constructor, this one uses the base folder as both the shadow copy
            // directory and the private bin path, and it sets no CachePath.
            setup.PrivateBinPath = shadowCopyDirectories;
            _appDomain = AppDomain.CreateDomain(domainName,
                new System.Security.Policy.Evidence(AppDomain.CurrentDomain.Evidence),
                setup);

            // args is null only when null is passed explicitly; a call with no trailing arguments
            // gives an empty array and takes the else branch, which then binds the public
            // parameterless constructor.
            if (null == args)
            {
                _appDomainProxy = _appDomain.CreateInstanceAndUnwrap(assemblyName,
                   appDomainProxyType) as AppDomainProxy;
            }
            else
            {
                // Binds a public instance constructor whose parameters match args, using the
                // default binder and culture because both are passed as null.
                _appDomainProxy = _appDomain.CreateInstanceAndUnwrap(assemblyName,
                       appDomainProxyType,
                       false,
                       (System.Reflection.BindingFlags.Instance |
                       System.Reflection.BindingFlags.Public |
                       System.Reflection.BindingFlags.CreateInstance),
                       null,
                       args,
                       null,
                       null) as AppDomainProxy;
            }
            //延长对象寿命
            System.Runtime.Remoting.Lifetime.ILease lease = (System.Runtime.Remoting.Lifetime.ILease)this._appDomainProxy.GetLifetimeService();
            lease.Renew(new TimeSpan(9999, 9999, 9999, 9999, 9999));
        }

        /// <summary>
        /// 设置访问时使用的配置文件
        /// </summary>
        /// <param name="file"></param>
        public void SetAppDomainConfig(string file)
        {
            // A missing file is ignored without error, and the domain's data is left unchanged.
            if (File.Exists(file))
            {
                // Stores the path under the APP_CONFIG_FILE key of the child domain's data.
                _appDomain.SetData("APP_CONFIG_FILE", file);
            }
        }

        /// <summary>
        /// 加载程序集
        /// </summary>
        /// <param name="assemblyName">程序集名称</param>
        /// <returns>返回已加载程序集的FullName</returns>
        public string LoadAssembly(string assemblyName)
        {
            // Despite the parameter name, the proxy passes this value to Assembly.LoadFile, so it
            // must be a full file path; only the FullName string comes back, and the Assembly
            // object stays in the child domain.
            return _appDomainProxy.LoadAssembly(assemblyName);
        }

        /// <summary>
        /// 调用方法
        /// </summary>
        /// <param name="methodHandle">已封装的泛用调用的方法封装体</param>
        /// <param name="entity">方法参数</param>
        public void CallMethod(AppDomainProxy.CallMethodHandle methodHandle, MethodArgsEntity entity)
        {
            // A null handle is skipped without error; otherwise the delegate and the entity are
            // sent to the proxy and invoked inside the child domain.
            if (null != methodHandle)
            {
                _appDomainProxy.CallMethod(methodHandle, entity);
            }
        }

        /// <summary>
        /// func receives an instance created in the child domain from the first loaded type that
        /// implements TInterface; AppDomainProxy.ExecuteMethod shows how that type is chosen.
        /// </summary>
        public TResult ExecuteMethod<TResult,TInterface>(Func<TInterface,TResult> func) 
            where TInterface : class
        {
           return _appDomainProxy.ExecuteMethod<TResult, TInterface>(func);
        }
        /// <summary>
        /// 卸载AppDomian
        /// </summary>
        public void UnLoad()
        {
            // A second call passes null to AppDomain.Unload, which throws ArgumentNullException;
            // _appDomainProxy is not cleared, so calls through it fail once its domain is gone.
            AppDomain.Unload(_appDomain);
            _appDomain = null;
        }
    }
}
