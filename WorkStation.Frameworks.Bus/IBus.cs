/*
 * Declares the contracts of a message bus. IBus registers handles by message-type name, either in
 * process or on a listened endpoint, publishes to matching handles or sends to one handle by name,
 * and controls the server lifecycle. IBusDataManager exposes the send pipeline and the server
 * behind a bus, and IBusMessageHandle adds error and retry queue endpoints to a handle.
 */
using System.Collections.Generic;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Handles;

namespace WorkStation.Frameworks.Bus
{
    /// <summary>
    /// What a message bus offers its callers.
    /// </summary>
    public interface IBus
    {
        string Name { get; set; }

        IEndpoint SystemQueue { get; set; }

        IEndpoint SystemErrorQueue { get; set; }

        /// <summary>
        /// Subscribe, Listen and the lifecycle methods return an IBus, so calls chain.
        /// </summary>
        IBus Subscribe(string msgType, IHandle handle);

        IBus Listen(IEndpoint endpoint, string msgType, IHandle handle);

        List<MessageHandleResult> Publish(object msg);

        MessageHandleResult SendTo(object msg, string handleName);

        IBus SetupServer();

        IBus Start();

        IBus Reset();
    }

    /// <summary>
    /// The pipeline and server behind a bus.
    /// </summary>
    public interface IBusDataManager
    {
        IPipeline SendMessagePipeline { get; set; }

        IServer Server { get; set; }
    }

    public interface IBusMessageHandle : IHandle
    {
        IEndpoint ErrorQueueEndpoint { get; set; }

        IEndpoint RetryQueueEndpoint { get; set; }
    }
}
