/*
 * Handles subscribe requests that arrive on the system queue by editing the saved bus
 * configuration. It adds a listener that takes the requested message type from a local subscribe
 * queue and forwards it to the requester's receive endpoint, then writes the settings back to
 * file. The running bus is not reconfigured here; the new listener exists only in the saved
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Filters;

namespace WorkStation.Frameworks.Bus.Configuration.Handles
{
    /// <summary>
    /// 处理订阅请求
    /// </summary>
    public class ProcessSubscribeHandle : BusMessageHandle
    {
        /// <summary>
        /// 初始化处理订阅请求实例
        /// </summary>
        /// <param name="handleName"></param>
        public ProcessSubscribeHandle(string handleName)
            : base(handleName, new LambdaFilter() { Expression = v => v is SubscribeMessage })
        { }

        /// <summary>
        /// 内部处理
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        protected override MessageHandleResult InnerHandle(ActionContext context)
        {
            var msg = context.Input as SubscribeMessage;
            var bus = (context as BusActionContext).Bus;
            // Example: Ip hostA, MessageType Order, an empty Filter and BusName Main give
            // hostA_Order_EmptyFilter_Main, and the receive endpoint becomes
            // hostA_Order_EmptyFilter_Main_Endpoint.
            var handleName = string.Format("{0}_{1}_{2}_{3}", msg.Ip, msg.MessageType, string.IsNullOrEmpty(msg.Filter) ? "EmptyFilter" : msg.Filter, msg.BusName);
            var receiveEndpointName = string.Format("{0}_Endpoint", handleName);
            var setting = Frameworks.Configuration.ConfigurationManager.GetConfiguration<BusSettingConfiguration>();
            // The bus entry is chosen by the name of the bus that received the message.
            var busConfiguration = setting.BusCollection.BusConfigs.FirstOrDefault(v => v.Name.Equals(bus.Name));

            // Throws before any change when the subscribe queue is not a configured endpoint, so
            // the file is left untouched.
            CheckInput(msg, busConfiguration);

            var listenerConfiguration = busConfiguration.Listeners.ListenerConfigs.FirstOrDefault(v => v.Name.Equals(handleName));

            // Dropping a listener with the same name makes a repeated request replace the earlier
            // subscription instead of adding a second one.
            if (listenerConfiguration != null)
                busConfiguration.Listeners.ListenerConfigs.Remove(listenerConfiguration);

            listenerConfiguration = new ListenerConfiguration()
            {
                Name = handleName,
                EndpointName = msg.SubscribeQueueName,
                Enabled = true,
                Filter = msg.Filter,
                MessageType = msg.MessageType
            };

            // The transfer target is referenced by name only; it resolves to the endpoint entry
            // that is added or updated below.
            listenerConfiguration.TransferEndpoints.EndpointConfigs.Add(new Frameworks.Configuration.Elements.BaseConfiguration()
            {
                Name = receiveEndpointName
            });

            busConfiguration.Listeners.ListenerConfigs.Add(listenerConfiguration);
            var endpointConfiguration = busConfiguration.Endpoints.EndpointConfigs.FirstOrDefault(v => v.Name.Equals(receiveEndpointName));

            if (endpointConfiguration == null)
            {
                endpointConfiguration = new EndpointConfiguration()
                {
                    Name = receiveEndpointName,
                    Setting = msg.ReceiveQueue
                };

                busConfiguration.Endpoints.EndpointConfigs.Add(endpointConfiguration);
            }
            else
            {
                // A known receive endpoint keeps its entry but takes the newest receive queue
                // setting.
                endpointConfiguration.Setting = msg.ReceiveQueue;
            }

            Frameworks.Configuration.ConfigurationManager.SaveConfigurationToFile(setting);
            return new SuccessMessageHandleResult(context.Input, "");
        }

        /// <summary>
        /// 检查输入
        /// </summary>
        protected virtual void CheckInput(SubscribeMessage msg, BusConfiguration config)
        {
            if (!config.Endpoints.EndpointConfigs.Any(v => v.Name.Equals(msg.SubscribeQueueName)))
                throw new Exception(string.Format("未知的订阅终结点，名称：{0}", msg.SubscribeQueueName));
        }
    }
}
