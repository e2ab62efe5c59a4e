using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WorkStation.Frameworks.Bus.Events;
using WorkStation.Frameworks.Bus.Pipeline.Events;
using WorkStation.Frameworks.Bus.Pipeline.Handles;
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

    public interface IExecuteStrategy
    {
        List<MessageHandleResult> Execute(IEnumerable<IModule> modules, ActionContext context);
    }

    /// <summary>
    /// Runs the handles of the input's type; after a message that is not a pipeline event it raises
    /// OnHandleExceptionEvent with the exception results and OnHandleCompleteEvent with all results.
    /// </summary>
    public class MessagePipeline : IPipeline
    {
        protected List<IModule> _modules = new List<IModule>();

        public IEnumerable<IModule> Modules
        {
            get { return _modules; }
        }

        public IExecuteStrategy ExecuteStrategy { get; set; }

        public MessagePipeline()
        {
            ExecuteStrategy = new DefaultExecuteStrategy();
            RegisterModule(new MessageModule(typeof(PipelineEvents.OnHandleExceptionEvent)));
            RegisterModule(new MessageModule(typeof(PipelineEvents.OnHandleCompleteEvent)));
            RegisterModule(new MessageModule(typeof(PipelineEvents.InnerSendMessageEvent)));
            RegisterModule(new MessageModule(typeof(PipelineEvents.LogEvent)));
            RegisterModule(new MessageModule(typeof(BusEvents.OnReceiveMessageEvent)));
        }

        public void RegisterModule(IModule module)
        {
            _modules.Add(module);
        }

        public List<MessageHandleResult> Execute(ActionContext context)
        {
            var results = ExecuteStrategy.Execute(this.GetModule(context.Input.GetType()).ToList(), context);

            if (!(context.Input is IPipelineEvent))
            {
                var exceptions = results.OfType<ExceptionMessageHandleResult>().ToList();
                if (exceptions.Count > 0)
                {
                    Execute(new ActionContext { Input = new PipelineEvents.OnHandleExceptionEvent { Exception = exceptions } });
                }
                Execute(new ActionContext { Input = new PipelineEvents.OnHandleCompleteEvent { Result = results } });
            }
            return results;
        }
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

    public class SuccessMessageHandleResult : MessageHandleResult
    {
        public SuccessMessageHandleResult(object msg)
            : base(msg)
        {
        }

        public SuccessMessageHandleResult(object msg, string text)
            : base(msg)
        {
            Text = text;
        }
    }
}
