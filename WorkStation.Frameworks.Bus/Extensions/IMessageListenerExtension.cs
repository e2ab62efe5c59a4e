/*
 * Convenience overloads for registering message handlers on a listener, keyed by the message
 * type's full name. The Type-based and generic overloads all funnel into the five-argument Type
 * overload, passing null for a filter or error queue that was not given. That overload looks in
 * the listener's receive pipeline for a module already serving the type. If one exists, the new
 * handler is added to it. Otherwise a new MessageModule is created, the handler is attached to it,
 * and the module's first handle is registered with the listener.
 */
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Filters;
using WorkStation.Frameworks.Bus.Pipeline.Handles;
using WorkStation.Frameworks.Bus.Pipeline.Modules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WorkStation.Frameworks.Bus.Extensions
{
    public static class IMessageListenerExtension
    {
        /// <summary>
        /// The listener is subscribed under Type.FullName, so for a nested type the key contains
        /// '+', as in Outer+Inner.
        /// </summary>
        public static IMessageListener Subscribe(this IMessageListener listener, Type msgType, IHandle handle)
        {
            string msgTypeStr = msgType.FullName;

            return listener.Subscribe(msgTypeStr, handle);
        }

        /// <summary>
        /// 指定消息处理过程和数据源监听实例
        /// </summary>
        /// <param name="msgType">处理的消息类型</param>
        /// <param name="func">消息处理过程实例</param>
        public static IMessageListener Subscribe(this IMessageListener listener, Type msgType, Func<ActionContext, IHandle, MessageHandleResult> func, string handleName)
        {
            return listener.Subscribe(msgType, func, null, null, handleName);
        }

        /// <summary>
        /// 指定消息处理过程和数据源监听实例
        /// </summary>
        /// <param name="msgType">处理的消息类型</param>
        /// <param name="func">消息处理过程实例</param>
        /// <param name="filter">数据过滤器</param>
        public static IMessageListener Subscribe(this IMessageListener listener, Type msgType, Func<ActionContext, IHandle, MessageHandleResult> func,  IFilter filter, string handleName)
        {
            return listener.Subscribe(msgType, func, filter, null, handleName);
        }

        /// <summary>
        /// 指定消息处理过程和数据源监听实例
        /// </summary>
        /// <param name="msgType">处理的消息类型</param>
        /// <param name="func">消息处理过程实例</param>
        /// <param name="errorQueueEndpoint">异常队列</param>
        public static IMessageListener Subscribe(this IMessageListener listener, Type msgType, Func<ActionContext, IHandle, MessageHandleResult> func, IEndpoint errorQueueEndpoint, string handleName)
        {
            return listener.Subscribe(msgType, func, null, errorQueueEndpoint, handleName);
        }

        /// <summary>
        /// 指定消息处理过程和数据源监听实例
        /// </summary>
        /// <param name="msgType">处理的消息类型</param>
        /// <param name="func">消息处理过程实例</param>
        /// <param name="filter">数据过滤器</param>
        /// <param name="errorQueueEndpoint">异常队列</param>
        public static IMessageListener Subscribe(this IMessageListener listener, Type msgType, Func<ActionContext, IHandle, MessageHandleResult> func, IFilter filter, IEndpoint errorQueueEndpoint, string handleName)
        {
            // If several modules serve the same type, only the first one found is used.
            IEnumerable<IModule> modules = listener.ReceiveMessagePipeline.GetModule(msgType);
            IModule _module = modules.FirstOrDefault();

            if (_module == null)
            {
                _module = new MessageModule(msgType);

                // IModuleExtension.Subscribe wraps func in a BusMessageHandle carrying the name,
                // filter and error queue, so the module holds a handle to pass to the listener on
                // the next line.
                _module.Subscribe(func, handleName, filter, errorQueueEndpoint);

                // Registers under the module's ProcessMessageType rather than msgType.FullName
                // directly; the handle passed is the first value in the module's ProcessHandles.
                listener.Subscribe(_module.ProcessMessageType, _module.ProcessHandles.Values.FirstOrDefault());
            }
            else
            {
                // An existing module only gains the handler; the listener is not subscribed again
                // for this type.
                _module.Subscribe(func, handleName, filter, errorQueueEndpoint);
            }

            return listener;
        }

        /// <summary>
        /// Same as the Type overload, using typeof(TMessage).FullName as the key.
        /// </summary>
        public static IMessageListener Subscribe<TMessage>(this IMessageListener listener, IHandle handle)
        {
            return listener.Subscribe(typeof(TMessage).FullName, handle);
            
        }

        /// <summary>
        /// 指定消息处理过程和数据源监听实例
        /// </summary>
        /// <param name="func">消息处理过程实例</param>
        public static IMessageListener Subscribe<TMessage>(this IMessageListener listener, Func<ActionContext, IHandle, MessageHandleResult> func, string handleName)
        {
            // The generic forms differ from the Type forms only in taking the message type from
            // TMessage.
            return listener.Subscribe(typeof(TMessage), func, null, null, handleName);
        }

        /// <summary>
        /// 指定消息处理过程和数据源监听实例
        /// </summary>
        /// <param name="func">消息处理过程实例</param>
        /// <param name="filter">数据过滤器</param>
        public static IMessageListener Subscribe<TMessage>(this IMessageListener listener, Func<ActionContext, IHandle, MessageHandleResult> func, IFilter filter, string handleName)
        {
            return listener.Subscribe(typeof(TMessage), func, filter, null, handleName);
        }

        /// <summary>
        /// 指定消息处理过程和数据源监听实例
        /// </summary>
        /// <param name="func">消息处理过程实例</param>
        /// <param name="errorQueueEndpoint">异常队列</param>
        public static IMessageListener Subscribe<TMessage>(this IMessageListener listener, Func<ActionContext, IHandle, MessageHandleResult> func, IEndpoint errorQueueEndpoint, string handleName)
        {
            return listener.Subscribe(typeof(TMessage), func, null, errorQueueEndpoint, handleName);
        }

        /// <summary>
        /// 指定消息处理过程和数据源监听实例
        /// </summary>
        /// <param name="func">消息处理过程实例</param>
        /// <param name="filter">数据过滤器</param>
        /// <param name="errorQueueEndpoint">异常队列</param>
        public static IMessageListener Subscribe<TMessage>(this IMessageListener listener, Func<ActionContext, IHandle, MessageHandleResult> func, IFilter filter, IEndpoint errorQueueEndpoint, string handleName)
        {
            return listener.Subscribe(typeof(TMessage), func, filter, errorQueueEndpoint, handleName);
        }
    }
}
