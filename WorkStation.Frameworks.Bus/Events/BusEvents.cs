/*
 * Nests a pipeline event type carrying an endpoint and a received message.
 */
using WorkStation.Frameworks.Bus.Pipeline.Events;

namespace WorkStation.Frameworks.Bus.Events
{
    public class BusEvents
    {
        public class OnReceiveMessageEvent : IPipelineEvent
        {
            public IEndpoint Endpoint { get; set; }
            public object Message { get; set; }
        }
    }
}
