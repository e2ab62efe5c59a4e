/*
 * Handle runs the delegate set by RegisterHandle, or the overridable InnerHandle if none was set.
 * It turns any thrown exception into an ExceptionMessageHandleResult holding the input, so callers
 * get a result instead of an exception. CanProcess asks the filter whether a message fits.
 * AsyncMessageHandle runs the same path on a task-pool task.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using WorkStation.Frameworks.Bus.Pipeline.Filters;

namespace WorkStation.Frameworks.Bus.Pipeline.Handles
{
    public class MessageHandle : IHandle
    {
        /// <summary>
        /// Assigned only through RegisterHandle, and takes precedence over InnerHandle.
        /// </summary>
        protected Func<ActionContext, IHandle, MessageHandleResult> ProcessMessage;

        public string Name { get; set; }

        public IFilter Filter { get; set; }

        public ILog Log { get; set; }

        public MessageHandle(string handleName)
            : this(handleName, null)
        {
        }

        public MessageHandle(string handleName, IFilter filter)
        {
            // A null or empty name falls back to this instance's hash code as text.
            Name = string.IsNullOrEmpty(handleName) ? GetHashCode().ToString() : handleName;
            // Defaulting to EmptyFilter means CanProcess never dereferences a null filter.
            Filter = filter == null ? new EmptyFilter() : filter;
        }

        public MessageHandleResult Handle(ActionContext context)
        {
            MessageHandleResult result = null;
            try
            {
                if (ProcessMessage != null)
                    result = ProcessMessage(context, this);
                else
                    result = InnerHandle(context);
            }
            catch (Exception ex)
            {
                result = new ExceptionMessageHandleResult(ex, context.Input, this);
            }

            return result;
        }

        /// <summary>
        /// Registers the handle.
        /// </summary>
        /// <param name="func">The func.</param>
        public virtual IHandle RegisterHandle(Func<ActionContext, IHandle, MessageHandleResult> func)
        {
            // A second call replaces the earlier delegate. Returning this allows chaining after
            // construction.
            ProcessMessage = func;

            return this;
        }

        protected virtual MessageHandleResult InnerHandle(ActionContext context)
        {
            // A handle with no registered delegate and no override makes every Handle call return
            // an ExceptionMessageHandleResult wrapping this exception.
            throw new NotSupportedException();
        }

        public bool CanProcess(object msg)
        {
            return Filter.IsMatched(msg);
        }
    }

    public class AsyncMessageHandle : MessageHandle
    {
        public AsyncMessageHandle(string handleName) : base(handleName)
        {
        }

        public AsyncMessageHandle(string handleName, IFilter filter) : base(handleName, filter)
        {
        }

        /// <summary>
        /// Because `new` hides rather than overrides, a call through a MessageHandle reference runs
        /// the synchronous Handle.
        /// </summary>
        public new Task<MessageHandleResult> Handle(ActionContext context)
        {
            // Exceptions are caught inside base.Handle, so the task normally completes with a
            // result rather than faulting.
            var task = Task<MessageHandleResult>.Factory.StartNew(() => base.Handle(context));
            return task;
        }
    }
}
