/*
 * Writes one context's Input to every endpoint in a list, each through its own short-lived
 * channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WorkStation.Frameworks.Core;
using CommonServiceLocator;

namespace WorkStation.Frameworks.Bus
{
    /// <summary>
    /// 消息发送器
    /// </summary>
    public class DefaultSender : ISender
    {
        #region ISender 成员

        public void SendMessage(List<IEndpoint> endpoints,BusActionContext context)
        {
            // All endpoints must share one concrete type. Two endpoints of the same class form one
            // group and pass; mixed classes form two groups and an empty list forms zero groups,
            // so both of those throw.
            if (endpoints.GroupBy(v => v.GetType()).Count() != 1)
                throw new Exception("请设置同种类型的Endpoint。");

            // The first endpoint that needs a transaction supplies a single transaction covering
            // the writes to all endpoints, including those that did not ask for one.
            var txEndpoint = endpoints.FirstOrDefault(v => v.IsNeedTransaction);
            IChannel channel;
            if (txEndpoint!=null)
            {
                //采用第一个，估计可以控制所有EndPoint相符。
                using (Transaction scope = txEndpoint.GetTransaction())
                {
                    foreach (var point in endpoints)
                    {
                        channel = point.GetChannel();
                        try
                        {
                            channel.WriterMessage(context.Input);
                        }
                        finally
                        {
                            if (channel != null) channel.Dispose();
                        }
                    }
                    // Commit runs only after every write has succeeded; an exception from any
                    // write skips it and leaves the transaction to be disposed.
                    scope.Commit();
                }
            }
            else
            {
                foreach (var point in endpoints)
                {
                    channel = point.GetChannel();
                    try
                    {
                        channel.WriterMessage(context.Input);
                    }
                    finally
                    {
                        if (channel != null) channel.Dispose();
                    }
                }
            }
        }

        #endregion

    }
}
