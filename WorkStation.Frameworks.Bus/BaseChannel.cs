/*
 * Abstract channel base that holds its owning endpoint and leaves reading, writing and disposal to
 * subclasses.
 */
namespace WorkStation.Frameworks.Bus
{
    /// <summary>
    /// 缓存通道
    /// </summary>
    public abstract class BaseChannel : IChannel
    {
        public abstract void WriterMessage(object msg);
       
        public abstract object ReadMessage();

        public IEndpoint Endpoint { get; set; }

        public abstract void Dispose();
    }
}
