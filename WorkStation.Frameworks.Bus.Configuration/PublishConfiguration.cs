/*
 * Describes one publisher and registers it on a bus. Using the endpoints that BusConfiguration
 * shares in its data context, it builds a handle that either forwards messages to target endpoints
 * or runs a handler from the service locator. It then subscribes that handle to the configured
 * message type. Unlike a listener, it names no endpoint of its own to listen on; only an optional
 * retry queue gets a listener.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using CommonServiceLocator;
using WorkStation.Frameworks.Bus.Extensions;
using WorkStation.Frameworks.Bus.Configuration.Handles;
using WorkStation.Frameworks.Bus.Pipeline.Handles;
using WorkStation.Frameworks.Core.Contexts;

namespace WorkStation.Frameworks.Bus.Configuration
{
    /// <summary>
    /// 发布配置
    /// </summary>
    public class PublishConfiguration 
        : Frameworks.Configuration.Elements.BaseConfiguration, IBusBuilder
    {
        #region Properties

        /// <summary>
        /// 需要发布的消息类型，多个消息类型用“,”分割
        /// </summary>
        [XmlAttribute("messageType")]
        public string MessageType { get; set; }
        /// <summary>
        /// 过滤器，用于过滤发布的消息
        /// </summary>
        [XmlAttribute("filter")]
        public string Filter { get; set; }
        /// <summary>
        /// 错误队列终结点名称，如果该属性设置，在处理器中就自动转发错误消息到该队列
        /// </summary>
        [XmlAttribute("errorQueue")]
        public string ErrorQueue { get; set; }
        /// <summary>
        /// 重试队列，用于自动重试那些异常的消息
        /// </summary>
        [XmlAttribute("retryQueue")]
        public string RetryQueue { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        [XmlAttribute("enabled")]
        public bool Enabled { get; set; }
        /// <summary>
        /// 目标终结点集合
        /// </summary>
        [XmlElement("targetEndpoints")]
        public AddEndpointConfigurationCollection TargetEndpoints { get; set; }
        /// <summary>
        /// 实际处理器
        /// </summary>
        [XmlElement("handle")]
        public Frameworks.Configuration.Elements.BaseConfiguration Handle { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// 初始化发布配置集合
        /// </summary>
        public PublishConfiguration()
        {
            // Because the target list starts empty, the handler named in Handle is used unless
            // targets are configured.
            TargetEndpoints = new AddEndpointConfigurationCollection();
        }

        #endregion

        #region Methods

        /// <summary>
        /// 配置发布器
        /// </summary>
        /// <param name="bus"></param>
        /// <returns></returns>
        public virtual IBus Configure(IBus bus)
        {
            // A disabled publisher leaves the bus untouched.
            if (!Enabled)
                return bus;

            try
            {
                BusMessageHandle handle = null;
                {
                    // The endpoint array exists only inside the scope opened by
                    // BusConfiguration.Configure.
                    var endpoints = DataContext.Current.GetValue<IEndpoint[]>("Endpoints", null);
                    var errorQueueEndpoint = string.IsNullOrEmpty(ErrorQueue) ? null : endpoints.FirstOrDefault(v => v.Name.Equals(ErrorQueue));
                    var retryQueueEndpoint = string.IsNullOrEmpty(RetryQueue) ? null : endpoints.FirstOrDefault(v => v.Name.Equals(RetryQueue));
                    // Selection works as it does for listeners: the first creator that accepts the
                    // filter string builds the filter, and otherwise an EmptyFilter is used.
                    var filterCreator = BusConfigurationCompomentManager.FilterCreators.Where(v => v.CanTranslate(Filter)).FirstOrDefault();
                    var filter = filterCreator == null ? new Pipeline.Filters.EmptyFilter() : filterCreator.CreatorFilter(Filter);

                    if (TargetEndpoints != null && TargetEndpoints.EndpointConfigs.Count > 0)
                    {
                        // Targets keep configuration order, and names that match no endpoint
                        // become null entries.
                        var targetIEndpoints = TargetEndpoints.EndpointConfigs.Select(v => endpoints.FirstOrDefault(endpoint => endpoint.Name.Equals(v.Name))).ToArray();
                        handle = new TransportHandle(Name, targetIEndpoints, filter) { ErrorQueueEndpoint = errorQueueEndpoint, RetryQueueEndpoint = retryQueueEndpoint };
                    }
                    else
                    {
                        // The handler is resolved by Handle.Name and must derive from
                        // BusMessageHandle; it then takes this entry's error queue, retry queue,
                        // filter and name.
                        handle = ServiceLocator.Current.GetInstance<Pipeline.Handles.IHandle>(Handle.Name) as BusMessageHandle;

                        if (handle == null)
                            throw new Exception("请使用从WorkStation.Frameworks.Bus.BusMessageHandle继承的处理器");

                        handle.ErrorQueueEndpoint = errorQueueEndpoint;
                        handle.RetryQueueEndpoint = retryQueueEndpoint;
                        handle.Filter = filter;
                        handle.Name =Name;
                    }
                }

                // With a retry queue set, ErrorMessage items there go to a RetryHandle; for
                // example, a publisher named Orders gets Orders_RetryHandle.
                if (handle.RetryQueueEndpoint != null)
                    bus.Listen<ErrorMessage>(handle.RetryQueueEndpoint, new RetryHandle(string.Format("{0}_RetryHandle", handle.Name)));

                // The handle receives published messages of MessageType through the bus
                // subscription rather than from an endpoint it listens on.
                bus.Subscribe(MessageType, handle);
            }
            catch (Exception ex)
            {
                // Any setup failure is wrapped in one BusConfigurationException.
                throw new BusConfigurationException("发布配置初始化异常，详情见内部异常。",ex);
            }

            return bus;
        }

        #endregion
    }
}
