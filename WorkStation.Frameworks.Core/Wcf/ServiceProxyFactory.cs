/*
 * Creates WCF client channels from configured endpoints and keeps one ChannelFactory per endpoint
 * name in a static cache shared by all callers, so each factory is built once and then reused.
 * ServiceInvoker and ServiceRealProxy both get their channels here.
 */
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;

namespace WorkStation.Frameworks.Core.Wcf
{
    /// <summary>
    /// WCF客户端工厂类
    /// 功能：
    ///        - 动态创建一类服务的客户端操作
    ///     使用方法：
    ///        1、简化创建客户端（ServiceProxyFactory.CreateChannel&lt;ICalculateService&gt();
    ///               功能与new CalculateClient();类似，但是配置的方式不同，ICalculateService接口等同于Client类
    ///        2、调用动态客户端方法:
    ///             -  ServiceInvoker.Invoke&lt;IUserServices&gt;(client =&gt; client.InsteadNoticePublisher());
    ///                 执行方法完毕之后，会自动调用Close关闭连接，内部采用的是用户创建方式
    ///             - ServiceInvoker.Invoke&lt;IUserServices,string&gt;(client =&gt; client.InsteadNoticePublisher());
    ///                 执行方法完毕之后，会自动调用Close关闭连接，内部采用的是用户创建方式
    /// </summary>
    public class ServiceProxyFactory
    {
        /// <summary>
        /// Keyed by endpoint name only: the first channel type requested for a name fixes the
        /// factory, and a later request with another TChannel gets null from the cast below and
        /// returns default.
        /// </summary>
        protected static ConcurrentDictionary<string, ChannelFactory> FACTORY_DICT = new ConcurrentDictionary<string, ChannelFactory>();
        /// <summary>
        /// 创建动态的客户端
        /// </summary>
        /// <typeparam name="TChannel">服务客户端类型</typeparam>
        /// <returns>返回代表服务客户端的结果类</returns>
        public static TChannel CreateChannel<TChannel>()
        {
            var name = typeof(TChannel).Name.Substring(1);
            return CreateChannel<TChannel>(name);
        }
        /// <summary>
        /// 创建动态的客户端
        /// </summary>
        /// <typeparam name="TChannel">服务客户端类型</typeparam>
        /// <param name="endpointName">Wcf服务配置中的EndpointName</param>
        /// <returns>返回代表服务客户端的结果类</returns>
        public static TChannel CreateChannel<TChannel>(string endpointName, string uri = null)
        {
            // Under concurrent first use GetOrAdd may build more than one factory, but only one is
            // stored and returned to all callers.
            var factory = FACTORY_DICT.GetOrAdd(endpointName, key => { return new ChannelFactory<TChannel>(endpointName); }) as ChannelFactory<TChannel>;
            if (factory != null)
            {
                if (uri != null)
                {
                    // A non-null uri overrides the configured address for this channel, while the
                    // endpoint's binding and behaviours still come from configuration.
                    return factory.CreateChannel(new EndpointAddress(uri));
                }
                else
                {
                    return factory.CreateChannel();
                }
            }
            return default(TChannel);
        }
    }
}
