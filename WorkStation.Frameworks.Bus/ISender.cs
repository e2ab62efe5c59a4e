/*
 * Declares delivery of one bus context's message to a list of endpoints.
 */
using System.Collections.Generic;

namespace WorkStation.Frameworks.Bus
{
    public interface ISender
    {
        void SendMessage(List<IEndpoint> endpoints, BusActionContext context);
    }
}
