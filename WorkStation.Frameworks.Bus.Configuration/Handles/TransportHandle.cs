/*
 * Forwards each message it handles to a fixed set of endpoints. InnerHandle copies the endpoint
 * array into a list and hands it, with the context cast to BusActionContext, to the shared
 * MessageSender. It then reports success carrying the unchanged input.
 */
using System.Linq;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Filters;

namespace WorkStation.Frameworks.Bus.Configuration.Handles
{
    /// <summary>
    /// Forwards the message it handles to its target endpoints.
    /// </summary>
    public class TransportHandle : BusMessageHandle
    {
        public IEndpoint[] TargetEndpoints { get; set; }

        public TransportHandle(string handleName, IEndpoint[] targetEndpoints, IFilter filter)
            : base(handleName, filter)
        {
            TargetEndpoints = targetEndpoints;
        }

        protected override MessageHandleResult InnerHandle(ActionContext context)
        {
            BusComponmentManager.MessageSender.SendMessage(TargetEndpoints.ToList(), context as BusActionContext);
            // The result echoes the input rather than anything the endpoints returned.
            return new SuccessMessageHandleResult(context.Input);
        }
    }
}
