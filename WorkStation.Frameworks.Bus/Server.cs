/*
 * Keeps a bus's message listeners and switches them on and off together. RegisterListener adds
 * listeners. Start calls BeginListen on each one in registration order and records it. Stop calls
 * StopListen only on the recorded listeners and then forgets them, so a listener registered after
 * Start is not stopped until a later Start has begun it.
 */
using System.Collections.Generic;
using Common.Logging;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Handles;

namespace WorkStation.Frameworks.Bus
{
    public interface IServer
    {
        IEnumerable<IMessageListener> Listeners { get; }

        void RegisterListener(IMessageListener listener);

        void Start();

        void Stop();
    }

    /// <summary>
    /// Declares a listener bound to one endpoint with its own receive pipeline, started by
    /// BeginListen and ended by StopListen.
    /// </summary>
    public interface IMessageListener
    {
        IEndpoint Endpoint { get; set; }

        IPipeline ReceiveMessagePipeline { get; set; }

        ILog Log { get; set; }

        IMessageListener Subscribe(string msgType, IHandle handle);

        void BeginListen();

        void StopListen();
    }

    /// <summary>
    /// Holds the listeners of a bus; Start begins listening on each, Stop ends those it started.
    /// </summary>
    public class Server : IServer
    {
        protected List<IMessageListener> _listeners = new List<IMessageListener>();
        /// <summary>
        /// Holds only listeners whose BeginListen returned, which are the ones Stop may end.
        /// </summary>
        protected List<IMessageListener> _started = new List<IMessageListener>();

        public IEnumerable<IMessageListener> Listeners
        {
            get { return _listeners; }
        }

        public void RegisterListener(IMessageListener listener)
        {
            _listeners.Add(listener);
        }

        public void Start()
        {
            foreach (var listener in _listeners)
            {
                listener.BeginListen();
                // Recording happens after BeginListen, so if one listener throws, those before it
                // are still recorded and can be stopped.
                _started.Add(listener);
            }
        }

        public void Stop()
        {
            foreach (var listener in _started)
            {
                listener.StopListen();
            }
            // Clearing lets a later Start rebuild the list from scratch.
            _started.Clear();
        }
    }
}
