/*
 * Replays an ErrorMessage marked for retry by looking up the handle it names on the bus and
 * running that handle on the original message.
 */
using WorkStation.Frameworks.Bus.Extensions;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Filters;
using WorkStation.Frameworks.Bus.Pipeline.Handles;

namespace WorkStation.Frameworks.Bus
{
    public class RetryHandle : BusMessageHandle
    {
        /// <summary>
        /// The filter matches only ErrorMessage instances whose IsRetry is true.
        /// </summary>
        public RetryHandle(string handleName)
            : base(handleName, new LambdaFilter
            {
                Expression = msg => msg is ErrorMessage && (msg as ErrorMessage).IsRetry
            })
        {

        }

        public IFilter Filter { get; private set; }

        protected override MessageHandleResult InnerHandle(ActionContext context)
        {
            // Expects a BusActionContext, and replaces Input with the inner message before
            // delegating. When Input is not an ErrorMessage or no handle matches, a success result
            // with empty text is returned.
            var errorMessage = context.Input as ErrorMessage;
            if (errorMessage != null)
            {
                var handle = (context as BusActionContext).Bus.GetHandle(errorMessage.HandleName);
                if (handle != null)
                {
                    context.Input = errorMessage.Message;
                    return handle.Handle(context);
                }
            }
            return new SuccessMessageHandleResult(context.Input, "");
        }
    }
}
