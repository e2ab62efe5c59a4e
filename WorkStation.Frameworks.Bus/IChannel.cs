/*
 * Declares a disposable read and write connection bound to one endpoint.
 */
using System;

namespace WorkStation.Frameworks.Bus
{
    public interface IChannel : IDisposable
    {
        IEndpoint Endpoint { get; set; }

        void WriterMessage(object msg);

        object ReadMessage();
    }
}
