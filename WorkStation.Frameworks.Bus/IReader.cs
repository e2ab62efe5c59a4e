/*
 * Declares reading one message from a given endpoint.
 */
namespace WorkStation.Frameworks.Bus
{
    public interface IReader
    {
        object ReadMessage(IEndpoint endpoint);
    }
}
