/*
 * Adds pipeline handlers for two bus events. Exception results are forwarded as ErrorMessage
 * objects to a retry or error queue, and received messages are logged. Each setup method looks up
 * the module serving its event type and returns the pipeline untouched when there is none.
 * Otherwise it subscribes a delegate that reports success with the event as output. Both methods
 * return the same pipeline so calls can be chained.
 */
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Filters;
using WorkStation.Frameworks.Bus.Pipeline.Handles;
using WorkStation.Frameworks.Bus.Pipeline.Modules;
using System;
using System.Linq;
using WorkStation.Frameworks.Bus.Pipeline.Events;
using WorkStation.Frameworks.Bus.Events;
using System.Net.Sockets;

namespace WorkStation.Frameworks.Bus.Extensions
{
    public static class IPipelineExtension
    {
        public static IPipeline SetupErrorMessageToErrorOrRetryQueueHandle(this IPipeline pipeline)
        {
            IModule _module = pipeline.GetModule(typeof(PipelineEvents.OnHandleExceptionEvent)).FirstOrDefault();

            if (_module == null)
            {
                return pipeline;
            }

            _module.Subscribe((context, handle) =>
           {
               PipelineEvents.OnHandleExceptionEvent eventMsg = context.Input as PipelineEvents.OnHandleExceptionEvent;

               // Each item is one handle's exception result; the queue chosen depends on the
               // result type and on the endpoints configured on the handle.
               foreach (var item in eventMsg.Exception)
               {
                   IBusMessageHandle busMessageHandle = item.Handle as IBusMessageHandle;

                   // A retry result goes only to the retry queue. If the handle has no retry
                   // endpoint, or is not an IBusMessageHandle, nothing is written for that item
                   // and it does not fall through to the error queue.
                   if (item is RetryMessageHandleResult)
                   {
                       if (busMessageHandle != null && busMessageHandle.RetryQueueEndpoint != null)
                       {
                           // A channel is opened and disposed for each item, so every error
                           // message is written through its own channel.
                           using (IChannel channel = busMessageHandle.RetryQueueEndpoint.GetChannel())
                           {
                               // The Extends pairs are copied into a list of ErrorExtend
                               // name/value objects; IsRetry true marks the copy sent to the retry
                               // queue.
                               ErrorMessage msg = new ErrorMessage()
                               {
                                   Error = item.Exception.ToString(),
                                   HandleName = item.Handle.Name,
                                   Message = item.Message,
                                   IsRetry = true,
                                   Extends = (from v in item.Extends
                                              select new ErrorExtend
                                             {
                                                 Name = v.Key,
                                                 Value = v.Value
                                             }).ToList()
                               };

                               channel.WriterMessage(msg);
                           }
                       }
                   }
                   else if (busMessageHandle != null && busMessageHandle.ErrorQueueEndpoint != null)
                   {

                       // A non-retry exception result is written to the error queue, with IsRetry
                       // false, only when the handle has an error queue endpoint.
                       using (IChannel channel = busMessageHandle.ErrorQueueEndpoint.GetChannel())
                       {
                           ErrorMessage msg = new ErrorMessage()
                           {
                               Error = item.Exception.ToString(),
                               HandleName = item.Handle.Name,
                               Message = item.Message,
                               IsRetry = false,
                               Extends = (from v in item.Extends
                                          select new ErrorExtend
                                         {
                                             Name = v.Key,
                                             Value = v.Value
                                         }).ToList()
                           };

                           channel.WriterMessage(msg);
                       }
                   }
               }

               // Once every item is processed, the handler reports success with the event itself
               // as output.
               return new SuccessMessageHandleResult(eventMsg);
           }, string.Empty);

            return pipeline;
        }

        public static IPipeline SetupOnReceiveMessageLogHandle(this IPipeline pipeline)
        {
            IModule _module = pipeline.GetModule(typeof(BusEvents.OnReceiveMessageEvent)).FirstOrDefault();

            if (_module == null)
            {
                return pipeline;
            }

            _module.Subscribe((context, handle) =>
            {
                BusEvents.OnReceiveMessageEvent eventMsg = context.Input as BusEvents.OnReceiveMessageEvent;


                // Logs at Info level the endpoint name and the message's ToString text, each on
                // its own line.
                handle.Log.Info(string.Format("接收到消息. \r\n 终结点:【{0}】 \r\n 消息内容:\r\n{1}", eventMsg.Endpoint.Name, eventMsg.Message.ToString()));

                return new SuccessMessageHandleResult(eventMsg);
            }, string.Empty);

            return pipeline;
        }
    }
}
