/*
 * Declares a named handler with a filter and a logger. RegisterHandle supplies its logic as a
 * delegate, and CanProcess tells a pipeline whether to run the handler for a message.
 */
using System;
using Common.Logging;
using WorkStation.Frameworks.Bus.Pipeline.Filters;

namespace WorkStation.Frameworks.Bus.Pipeline.Handles
{
    public interface IHandle
    {
        string Name { get; set; }

        IFilter Filter { get; set; }

        ILog Log { get; set; }

        MessageHandleResult Handle(ActionContext context);

        IHandle RegisterHandle(Func<ActionContext, IHandle, MessageHandleResult> func);

        bool CanProcess(object msg);
    }
}
