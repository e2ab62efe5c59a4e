/*
 * Declares a set of per-message-type modules and a replaceable strategy that runs their handles
 * against one context.
 */
using System.Collections.Generic;
using WorkStation.Frameworks.Bus.Pipeline.Modules;

namespace WorkStation.Frameworks.Bus.Pipeline
{
    public interface IPipeline
    {
        IEnumerable<IModule> Modules { get; }

        IExecuteStrategy ExecuteStrategy { get; set; }

        void RegisterModule(IModule module);

        List<MessageHandleResult> Execute(ActionContext context);
    }
}
