/*
 * Describes one bus and, through Configure, builds it. Endpoints are created first and shared
 * through a scoped data context. Every publish, listener and subscribe entry then registers itself
 * on the bus against those endpoints. Last, if the named system queue is found among the
 * endpoints, it gets a listener that handles subscribe requests and forwards their errors to the
 * system error queue.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using WorkStation.Frameworks.Bus.Extensions;
using WorkStation.Frameworks.Bus.Configuration.Handles;
using WorkStation.Frameworks.Core.Contexts;
namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 总线配置
    /// </summary>
    public class BusConfiguration
        : Frameworks.Configuration.Elements.BaseConfiguration, IBusBuilder
    {
        #region Properties

        /// <summary>
        /// 终结点配置集合
        /// </summary>
        [XmlElement("endpoints")]
        public EndpointConfigurationCollection Endpoints { get; set; }
        /// <summary>
        /// 发布配置集合
        /// </summary>
        [XmlElement("publishs")]
        public PublishConfigurationCollection Publishs { get; set; }
        /// <summary>
        /// 监听配置集合
        /// </summary>
        [XmlElement("listeners")]
        public ListenerConfigurationCollection Listeners { get; set; }
        /// <summary>
        /// 订阅配置集合
        /// </summary>
        [XmlElement("subscribes")]
        public SubscribeConfigurationCollection Subscribes { get; set; }
        /// <summary>
        /// 总线系统队列，该属性用于接受系统消息
        /// </summary>
        [XmlAttribute("systemQueue")]
        public string SystemQueue { get; set; }
        /// <summary>
        /// 系统错误队列
        /// </summary>
        [XmlAttribute("systemErrorQueue")]
        public string SystemErrorQueue { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// 初始化总线配置实例
        /// </summary>
        public BusConfiguration()
        {
            // Every collection starts empty, so Configure can enumerate them even when the XML
            // omits a section.
            Publishs = new PublishConfigurationCollection();
            Listeners = new ListenerConfigurationCollection();
            Endpoints = new EndpointConfigurationCollection();
            Subscribes = new SubscribeConfigurationCollection();
        }

        #endregion

        #region Methods

        /// <summary>
        /// 配置消息总线组件
        /// </summary>
        /// <param name="bus"></param>
        /// <returns></returns>
        public virtual IBus Configure(IBus bus)
        {
            bus.Name = Name;

            // Builders read the endpoints from DataContext.Current under the key Endpoints, so
            // their Configure calls must run inside this scope.
            using (new DataContextScope())
            {
                var endpoints = Endpoints.EndpointConfigs.Select(v => v.CreateComponent()).ToArray();
                DataContext.Current.SetValue("Endpoints", endpoints);
                // A system queue name that matches no endpoint leaves the property null, and the
                // system listener below is then skipped.
                bus.SystemQueue = endpoints.FirstOrDefault(v => v.Name.Equals(SystemQueue));
                bus.SystemErrorQueue = endpoints.FirstOrDefault(v => v.Name.Equals(SystemErrorQueue));

                // Publish entries run first, then listeners, then subscribes; Union keeps the
                // order in which items are first seen.
                Publishs.PublishConfigs.Select(v => v as IBusBuilder)
                    .Union(Listeners.ListenerConfigs.Select(v => v as IBusBuilder))
                    .Union(Subscribes.SubscribeConfigs.Select(v => v as IBusBuilder))
                    .ToList().ForEach(v => v.Configure(bus));
            }

            // Runs after the scope ends; it needs no context value, only the endpoints already
            // stored on the bus.
            if (bus.SystemQueue != null)
                bus.Listen<SubscribeMessage>(bus.SystemQueue, new Configuration.Handles.ProcessSubscribeHandle("System_Process_Subscribe_Message_Handle") { ErrorQueueEndpoint = bus.SystemErrorQueue });

            return bus;
        }

        #endregion
    }
}
