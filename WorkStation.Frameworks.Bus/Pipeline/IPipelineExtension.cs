/*
 * Pipeline setup helpers that subscribe handlers for exception logging, inner message sending and
 * log events. It also provides GetModule, which the helpers use to find the module serving an
 * event type. Each setup method returns the pipeline unchanged when no module serves its event.
 * Otherwise it subscribes a delegate on the first such module and returns the pipeline for
 * chaining. The delegates read their event from context.Input and report success with it as
 * output.
 */
using WorkStation.Frameworks.Bus.Pipeline.Events;
using WorkStation.Frameworks.Bus.Pipeline.Modules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace WorkStation.Frameworks.Bus.Pipeline
{
    public static class IPipelineExtension
    {

        public static IPipeline SetupExceptionLogHandle(this IPipeline pipeline)
        {
            IModule _module = pipeline.GetModule(typeof(PipelineEvents.OnHandleExceptionEvent)).FirstOrDefault();

            if(_module == null)
            {
                return pipeline; 
            }

            _module.Subscribe((context, handle) =>
            {
                PipelineEvents.OnHandleExceptionEvent eventMsg = context.Input as PipelineEvents.OnHandleExceptionEvent;

                foreach (var item in eventMsg.Exception)
                {
                    // Each exception is logged with the machine's IPv4 addresses joined by " | ",
                    // the handle name, the result text and the message, and the exception object
                    // is passed to the logger. The host addresses are looked up again for every
                    // item.
                    handle.Log.Error(string.Format("Ip: {0} \r\n HandleName：{1} \r\n Error: {2} \r\n Message: {3}", string.Join(" | ", from v in Dns.GetHostAddresses(Dns.GetHostName())
                                                                                                                                  where v.AddressFamily == AddressFamily.InterNetwork
                                                                                                                                  select v), item.Handle.Name, item.Text, item.Message.ToString()), item.Exception);
                }

                return new SuccessMessageHandleResult(eventMsg);
            }, string.Empty);

            return pipeline;
        }

        public static IPipeline SetupInnerSendMessageHandle(this IPipeline pipeline)
        {
            IModule _module = pipeline.GetModule(typeof(PipelineEvents.InnerSendMessageEvent)).FirstOrDefault(); 

            if (_module == null)
            {
                return pipeline;
            }

            _module.Subscribe((context, handle) =>
            {
                PipelineEvents.InnerSendMessageEvent eventMsg = context.Input as PipelineEvents.InnerSendMessageEvent;

                // The channel is opened for this one message and disposed right after writing.
                using (IChannel channel = eventMsg.Endpoint.GetChannel())
                {
                    channel.WriterMessage(eventMsg.Message);
                }

                return new SuccessMessageHandleResult(eventMsg);
            }, string.Empty);

            return pipeline;
        }

        public static IPipeline SetupLogEventHandle(this IPipeline pipeline)
        {
            IModule _module = pipeline.GetModule(typeof(PipelineEvents.LogEvent)).FirstOrDefault();

            if (_module == null)
            {
                return pipeline;
            }

            _module.Subscribe((context, handle) =>
            {
                PipelineEvents.LogEvent eventMsg = context.Input as PipelineEvents.LogEvent;

                // A LogType outside the three listed values logs nothing, but the handler still
                // returns success.
                switch (eventMsg.LogType)
                {
                    case PipelineEvents.LogEvent.LogTypeEnum.Error:
                        // The template puts argument {1}, the IPv4 address list, before {0}, the
                        // text; Information and Debug log the text alone.
                        handle.Log.Error(string.Format("Ip: {1} \r\n {0}", eventMsg.Text, string.Join(" | ", from v in Dns.GetHostAddresses(Dns.GetHostName())
                                                                                                             where v.AddressFamily == AddressFamily.InterNetwork
                                                                                                             select v)));
                        break;
                    case PipelineEvents.LogEvent.LogTypeEnum.Information:
                        handle.Log.Info(eventMsg.Text);
                        break;
                    case PipelineEvents.LogEvent.LogTypeEnum.Debug:
                        handle.Log.Debug(eventMsg.Text);
                        break;
                }

                return new SuccessMessageHandleResult(context.Input);
            }, string.Empty);

            return pipeline;
        }

        /// <summary>
        /// Converts the type to its FullName before matching.
        /// </summary>
        public static IEnumerable<IModule> GetModule(this IPipeline pipeline, Type msgType)
        {
            return pipeline.GetModule(msgType.FullName);
        }

        /// <summary>
        /// The query is lazy, so Modules is read only when the caller enumerates the result.
        /// ProcessMessageType is compared with ordinal, case-sensitive string equality, and more
        /// than one module may match.
        /// </summary>
        public static IEnumerable<IModule> GetModule(this IPipeline pipeline, string msgType)
        {
            // 模块为订阅者提供服务
            return from v in pipeline.Modules
                   where v.ProcessMessageType.Equals(msgType)
                   select v;
        }
    }
}
