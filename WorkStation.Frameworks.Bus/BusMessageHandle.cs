/*
 * Extends the synchronous and asynchronous message handles with two settable endpoints, an error
 * queue and a retry queue. Construction passes the name and optional filter straight to the base
 * handle, which supplies the defaults.
 */
using Common.Logging;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Filters;
using WorkStation.Frameworks.Bus.Pipeline.Handles;

namespace WorkStation.Frameworks.Bus
{
    /// <summary>
    /// Gets its task-returning Handle from AsyncMessageHandle. Both endpoints stay null until
    /// assigned.
    /// </summary>
    public class AsyncBusMessageHandle : AsyncMessageHandle, IBusMessageHandle
    {
        public AsyncBusMessageHandle(string handleName) : base(handleName)
        {
        }

        public AsyncBusMessageHandle(string handleName, IFilter filter) : base(handleName, filter)
        {
        }

        public IEndpoint ErrorQueueEndpoint { get; set; }

        public IEndpoint RetryQueueEndpoint { get; set; }
    }

    /// <summary>
    /// Handles messages synchronously, on the caller's thread.
    /// </summary>
    public class BusMessageHandle : MessageHandle, IBusMessageHandle
    {
        public BusMessageHandle(string handleName)
            : base(handleName)
        {
        }

        public BusMessageHandle(string handleName, IFilter filter)
            : base(handleName, filter)
        {
        }

        public IEndpoint ErrorQueueEndpoint { get; set; }

        public IEndpoint RetryQueueEndpoint { get; set; }
    }
}
