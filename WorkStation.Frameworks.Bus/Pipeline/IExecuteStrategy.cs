using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WorkStation.Frameworks.Bus.Pipeline.Handles;
using WorkStation.Frameworks.Bus.Pipeline.Modules;

namespace WorkStation.Frameworks.Bus.Pipeline
{
    public interface IExecuteStrategy
    {
        List<MessageHandleResult> Execute(IEnumerable<IModule> modules, ActionContext context);
    }

    /// <summary>
    /// Runs, in order and while the context continues, each handle that can process the input; an
    /// AsyncMessageHandle runs on a task and its result is gathered at the end.
    /// </summary>
    public class DefaultExecuteStrategy : IExecuteStrategy
    {
        public List<MessageHandleResult> Execute(IEnumerable<IModule> modules, ActionContext context)
        {
            var results = new List<MessageHandleResult>();
            var tasks = new List<Task<MessageHandleResult>>();

            foreach (var handle in modules.SelectMany(v => v.ProcessHandles.Values.ToList()))
            {
                if (!context.IsContinue)
                    break;
                if (!handle.CanProcess(context.Input))
                    continue;

                var asyncHandle = handle as AsyncMessageHandle;
                if (asyncHandle != null)
                    tasks.Add(asyncHandle.Handle(context));
                else
                    results.Add(handle.Handle(context));
            }

            results.AddRange(tasks.Select(v => v.Result));
            return results;
        }
    }
}
