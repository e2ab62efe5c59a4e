/*
 * Extension methods that find handles by name and register handlers for a message type. Subscribe
 * registers on the bus's send side, and Listen registers on an endpoint's receive side. The bus
 * must also implement IBusDataManager, which exposes the send pipeline and the server's listeners.
 * The Type and generic overloads all funnel into one full Subscribe or Listen, passing null for an
 * omitted filter or error-queue endpoint. The full overloads reuse an existing module for the
 * message type when one is found, and otherwise create a MessageModule and register it with the
 * bus.
 */
using System;
using System.Linq;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Modules;
using WorkStation.Frameworks.Bus.Pipeline.Handles;
using WorkStation.Frameworks.Bus.Pipeline.Filters;

namespace WorkStation.Frameworks.Bus.Extensions
{
    public static class IBusExtension
    {
        // 获取当前Handle
        public static IHandle GetHandle(this IBus bus,string handleName)
        {
            IHandle handle=null;
            IBusDataManager manager = bus as IBusDataManager;
            // Send-side handles are searched first, so when a name exists on both sides the
            // send-side handle wins.
            handle = manager.SendMessagePipeline
                           .Modules
                           .SelectMany(v => v.ProcessHandles.Values.ToList())
                           .FirstOrDefault(v => v.Name.Equals(handleName));

            // The receive side is searched only when nothing matched and a server exists.
            // Listeners are scanned in order, and the first handle whose Name equals handleName
            // exactly (case-sensitive) is returned, or null when none matches.
            if (handle == null && manager.Server != null)
            {
                handle = manager.Server
                             .Listeners
                             .SelectMany(v => v.ReceiveMessagePipeline
                                               .Modules
                                               .SelectMany(m => m.ProcessHandles.Values.ToList())
                             ).FirstOrDefault(v => v.Name.Equals(handleName));
            }
            return handle;
        }

        /// <summary>
        /// Type overloads key the bus registration by the type's full name; for example, a class
        /// Order in namespace Shop is registered as "Shop.Order".
        /// </summary>
        public static IBus Subscribe(this IBus bus, Type msgType, IHandle handle)
        {
            return bus.Subscribe(msgType.FullName, handle);
        }

        /// <summary>
        /// Each convenience overload forwards to the full overload, filling the omitted filter or
        /// error-queue endpoint with null.
        /// </summary>
        public static IBus Subscribe(this IBus bus, Type msgType,
                                             Func<ActionContext, IHandle, MessageHandleResult> func, string handleName)
        {
            return Subscribe(bus, msgType, func, null, null, handleName);
        }

        public static IBus Subscribe(this IBus bus, Type msgType,
                                             Func<ActionContext, IHandle, MessageHandleResult> func,
                                             IFilter filter, string handleName)
        {
            return Subscribe(bus, msgType, func, filter, null, handleName);
        }

        public static IBus Subscribe(this IBus bus, Type msgType,
                                             Func<ActionContext, IHandle, MessageHandleResult> func,
                                             IEndpoint errorQueueEndpoint, string handleName)
        {
            return Subscribe(bus, msgType, func, null, errorQueueEndpoint, handleName);
        }

        public static IBus Subscribe(this IBus bus, Type msgType,
                                                Func<ActionContext, IHandle, MessageHandleResult> func,
                                                IFilter filter, IEndpoint errorQueueEndpoint, string handleName)
        {
            // Only the first module found in the send pipeline for msgType is used; any further
            // modules for that type do not receive the new handler.
            IBusDataManager manager = bus as IBusDataManager;
            var list = manager.SendMessagePipeline.GetModule(msgType);
            IModule module = list.FirstOrDefault();
            // First subscription for a type: build a module, add the handler, then pass the
            // module's first handle to bus.Subscribe, which is the only point where the bus itself
            // is told about the new module.
            if (module == null)
            {
                module = new MessageModule(msgType);
                module.Subscribe(func,handleName,filter, errorQueueEndpoint);
                //需要 发布流程直接直接订阅对象进入Send管道
                bus.Subscribe(module.ProcessMessageType,module.ProcessHandles.Values.FirstOrDefault());
            }
            else
            {
                // Later subscriptions for the same type only add the handler to the existing
                // module, and the bus is not called again.
                module.Subscribe(func, handleName, filter, errorQueueEndpoint);
            }

            return bus;
        }


        /// <summary>
        /// Generic forms use typeof(TMessage) in place of the Type argument and otherwise behave
        /// the same.
        /// </summary>
        public static IBus Subscribe<TMessage>(this IBus bus, IHandle handle)
        {
            return bus.Subscribe(typeof(TMessage).FullName, handle);
        }

        public static IBus Subscribe<TMessage>(this IBus bus,
                                              Func<ActionContext, IHandle, MessageHandleResult> func, string handleName)
        {
            return Subscribe(bus, typeof(TMessage), func, null, null, handleName);
        }

        public static IBus Subscribe<TMessage>(this IBus bus,
                                              Func<ActionContext, IHandle, MessageHandleResult> func,
                                              IFilter filter, string handleName)
        {
            return Subscribe(bus, typeof(TMessage), func, filter, null, handleName);
        }

        public static IBus Subscribe<TMessage>(this IBus bus,
                                              Func<ActionContext, IHandle, MessageHandleResult> func,
                                              IEndpoint errorQueueEndpoint, string handleName)
        {
            return Subscribe(bus, typeof(TMessage), func, null, errorQueueEndpoint, handleName);
        }


        public static IBus Subscribe<TMessage>(this IBus bus,
                                                    Func<ActionContext, IHandle, MessageHandleResult> func,
                                                    IFilter filter, IEndpoint errorQueueEndpoint, string handleName)
        {
            return Subscribe(bus, typeof(TMessage), func, filter, errorQueueEndpoint, handleName);
        }

        public static IBus Listen(this IBus bus,IEndpoint endpoint, Type msgType, IHandle handle)
        {
            return bus.Listen(endpoint, msgType.FullName, handle);
        }

        public static IBus Listen(this IBus bus,IEndpoint endpoint, Type msgType,
                                             Func<ActionContext, IHandle, MessageHandleResult> func, string handleName)
        {
            return Listen(bus, endpoint, msgType, func, null, null, handleName);
        }

        public static IBus Listen(this IBus bus, IEndpoint endpoint, Type msgType,
                                             Func<ActionContext, IHandle, MessageHandleResult> func,
                                             IFilter filter, string handleName)
        {
            return Listen(bus, endpoint, msgType, func, filter, null, handleName);
        }

        public static IBus Listen(this IBus bus, IEndpoint endpoint, Type msgType,
                                             Func<ActionContext, IHandle, MessageHandleResult> func,
                                             IEndpoint errorQueueEndpoint, string handleName)
        {
            return Listen(bus, endpoint, msgType, func, null, errorQueueEndpoint, handleName);
        }

        public static IBus Listen(this IBus bus, IEndpoint endpoint, Type msgType,
                                                Func<ActionContext, IHandle, MessageHandleResult> func,
                                                IFilter filter, IEndpoint errorQueueEndpoint, string handleName)
        {
            // The target listener is the first one whose Endpoint equals the given endpoint; with
            // no server or no match, there is no module to reuse.
            IBusDataManager manager = bus as IBusDataManager;
            IMessageListener listener = manager.Server == null ? null : 
                                                         manager.Server.Listeners.FirstOrDefault(v => v.Endpoint.Equals(endpoint));

            IModule module = null;
            if(listener!=null)
               module = listener.ReceiveMessagePipeline.GetModule(msgType).FirstOrDefault();
            // The new module's first handle is passed to bus.Listen for this endpoint; when a
            // module already exists in that listener's receive pipeline, the handler is just added
            // to it.
            if (module == null)
            {
                module = new MessageModule(msgType);
                module.Subscribe(func, handleName, filter, errorQueueEndpoint);
                //需要 发布流程直接直接订阅对象进入Receive管道
                bus.Listen(endpoint,module.ProcessMessageType, module.ProcessHandles.Values.FirstOrDefault());
            }
            else
            {
                module.Subscribe(func, handleName, filter, errorQueueEndpoint);
            }

            return bus;
        }


        /// <summary>
        /// Goes through the Type overload, which passes typeof(TMessage).FullName to the bus.
        /// </summary>
        public static IBus Listen<TMessage>(this IBus bus, IEndpoint endpoint, IHandle handle)
        {
            return Listen(bus, endpoint, typeof(TMessage), handle);
        }

        public static IBus Listen<TMessage>(this IBus bus, IEndpoint endpoint,
                                              Func<ActionContext, IHandle, MessageHandleResult> func, string handleName)
        {
            return Listen(bus, endpoint, typeof(TMessage), func, null, null, handleName);
        }

        public static IBus Listen<TMessage>(this IBus bus, IEndpoint endpoint,
                                              Func<ActionContext, IHandle, MessageHandleResult> func,
                                              IFilter filter, string handleName)
        {
            return Listen(bus, endpoint, typeof(TMessage), func, filter, null, handleName);
        }

        public static IBus Listen<TMessage>(this IBus bus, IEndpoint endpoint,
                                              Func<ActionContext, IHandle, MessageHandleResult> func,
                                              IEndpoint errorQueueEndpoint, string handleName)
        {
            return Listen(bus, endpoint, typeof(TMessage), func, null, errorQueueEndpoint, handleName);
        }


        public static IBus Listen<TMessage>(this IBus bus, IEndpoint endpoint,
                                                    Func<ActionContext, IHandle, MessageHandleResult> func,
                                                    IFilter filter, IEndpoint errorQueueEndpoint, string handleName)
        {
            return Listen(bus, endpoint, typeof(TMessage), func, filter, errorQueueEndpoint, handleName);
        }

    }
}
