/*
 * Reads one message from an endpoint through a channel opened for that call, wrapped in the
 * endpoint's transaction when it asks for one.
 */
using WorkStation.Frameworks.Core;
using CommonServiceLocator;
using System.Transactions;

namespace WorkStation.Frameworks.Bus
{
    public class DefaultReader :IReader
    {
        /// <summary>
        /// 读取消息
        /// </summary>
        /// <param name="endpoint"></param>
        public object ReadMessage(IEndpoint endpoint)
        {
            object rtn = null;
            // The channel is disposed before Commit runs; if ReadMessage throws, Commit is skipped
            // and the transaction is only disposed.
            if (endpoint.IsNeedTransaction)
            {
                using (Transaction scope = endpoint.GetTransaction())
                {
                    using (IChannel c = endpoint.GetChannel())
                    {
                        rtn = c.ReadMessage();
                    }
                    scope.Commit();
                }
            }
            else
            {
                using (IChannel c = endpoint.GetChannel())
                {
                    rtn = c.ReadMessage();
                }
            }

            return rtn;
        }

    }
}
