/*
 * Dispatches a context to the handles registered for its input's type and then reports on the run
 * through the same pipeline. Execute chooses modules by the input's runtime type and lets
 * ExecuteStrategy run their handles. Unless the input is an IPipelineEvent, Execute then calls
 * itself again: first with an exception event if any result failed, then always with a completion
 * event. The constructor registers modules for the built-in event types in advance, so handles can
 * subscribe to them before any event is raised.
 */
using System.Collections.Generic;
using System.Linq;
using WorkStation.Frameworks.Bus.Events;
using WorkStation.Frameworks.Bus.Pipeline.Events;
using WorkStation.Frameworks.Bus.Pipeline.Modules;

namespace WorkStation.Frameworks.Bus.Pipeline
{
    /// <summary>
    /// Runs the handles of the input's type; after a message that is not a pipeline event it raises
    /// OnHandleExceptionEvent with the exception results and OnHandleCompleteEvent with all results.
    /// </summary>
    public class MessagePipeline : IPipeline
    {
        protected List<IModule> _modules = new List<IModule>();

        public IEnumerable<IModule> Modules
        {
            // Exposes the same list object, not a copy, so registrations made later are visible
            // through it.
            get { return _modules; }
        }

        public IExecuteStrategy ExecuteStrategy { get; set; }

        public MessagePipeline()
        {
            // The default strategy runs handles in order and collects async results last; it can
            // be replaced before Execute.
            ExecuteStrategy = new DefaultExecuteStrategy();
            // Each event module is keyed by the event type's full name.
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
            // ToList materializes the selected modules once before the strategy walks them; a null
            // Input throws here on GetType.
            var results = ExecuteStrategy.Execute(this.GetModule(context.Input.GetType()).ToList(), context);

            // Inputs that are IPipelineEvent skip the reporting below; any other input triggers
            // the nested Execute calls.
            if (!(context.Input is IPipelineEvent))
            {
                var exceptions = results.OfType<ExceptionMessageHandleResult>().ToList();
                // Example: results of success, exception and success raise one
                // OnHandleExceptionEvent holding the single exception, then one
                // OnHandleCompleteEvent holding all three results.
                if (exceptions.Count > 0)
                {
                    // Each nested call gets a fresh ActionContext, so nothing set on the caller's
                    // context reaches the event handles.
                    Execute(new ActionContext { Input = new PipelineEvents.OnHandleExceptionEvent { Exception = exceptions } });
                }
                Execute(new ActionContext { Input = new PipelineEvents.OnHandleCompleteEvent { Result = results } });
            }
            // Only the original handles' results are returned; the event handles' results are
            // dropped.
            return results;
        }
    }
}
