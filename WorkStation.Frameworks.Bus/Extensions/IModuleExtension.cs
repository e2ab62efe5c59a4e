/*
 * Builds handles around handler delegates and adds them to a module. Subscribe wraps the delegate
 * in a BusMessageHandle and AsyncSubscribe wraps it in an AsyncBusMessageHandle. Both set the
 * name, the optional filter and the error queue endpoint, register the delegate on the handle,
 * then pass the handle to the module's own Subscribe and return its result. The three-argument
 * forms pass a null filter.
 */
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Filters;
using WorkStation.Frameworks.Bus.Pipeline.Handles;
using WorkStation.Frameworks.Bus.Pipeline.Modules;
using System;

namespace WorkStation.Frameworks.Bus.Extensions
{
    public static class IModuleExtension
    {
        public static IModule Subscribe(this IModule module, Func<ActionContext, IHandle, MessageHandleResult> func,  string handleName, IEndpoint errorQueueEndpoint)
        {
            return module.Subscribe(func, handleName, null, errorQueueEndpoint);
        }

        public static IModule Subscribe(this IModule module, Func<ActionContext, IHandle, MessageHandleResult> func,  string handleName, IFilter filter, IEndpoint errorQueueEndpoint)
        {
            IHandle handle = new BusMessageHandle(handleName, filter) { ErrorQueueEndpoint = errorQueueEndpoint };

            // 将实际的处理过程注册到处理接口上
            handle.RegisterHandle(func);

            //订阅Handle到Event
            return module.Subscribe(handle);
        }

        public static IModule AsyncSubscribe(this IModule module, Func<ActionContext, IHandle, MessageHandleResult> func,  string handleName, IEndpoint errorQueueEndpoint)
        {
            return module.AsyncSubscribe(func, handleName, null, errorQueueEndpoint);
        }

        public static IModule AsyncSubscribe(this IModule module, Func<ActionContext, IHandle, MessageHandleResult> func, string handleName, IFilter filter, IEndpoint errorQueueEndpoint)
        {
            // Identical to Subscribe except for the handle class, AsyncBusMessageHandle.
            IHandle handle = new AsyncBusMessageHandle(handleName, filter) { ErrorQueueEndpoint = errorQueueEndpoint };

            handle.RegisterHandle(func);

            //订阅Handle到Event
            return module.Subscribe(handle);
        }
    }
}
