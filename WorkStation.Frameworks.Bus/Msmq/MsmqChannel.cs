/*
 * Sends and receives objects on the single MSMQ queue described by an MsmqEndpoint. Every call
 * opens a fresh MessageQueue with the endpoint's formatter and disposes it afterwards, so Dispose
 * has nothing to release.
 */
using System;
using System.Messaging;

namespace WorkStation.Frameworks.Bus.Msmq
{
    public class MsmqChannel : BaseChannel
    {
        public MsmqChannel()
            : base()
        {

        }
        public MsmqEndpoint Endpoint
        {
            // Returns null when the base endpoint is not an MsmqEndpoint.
            get { return (base.Endpoint as MsmqEndpoint); }
            set { base.Endpoint = value; }
        }


        public override void WriterMessage(object msg)
        {
            using (var queue = GetQueue())
            {
                // Objects that are not already Message instances are wrapped using the queue's
                // formatter. Recoverable makes MSMQ store the message on disk so it survives a
                // restart.
                Message message = (msg is Message) ? (msg as Message) : new Message(msg, queue.Formatter);
                message.Recoverable = true;
                if (Endpoint.IsNeedTransaction)
                {
                    // A current Transaction.Instance takes precedence. Otherwise a local MSMQ
                    // transaction wraps just this send, and Commit is skipped if Send throws.
                    if (Transaction.Instance != null)
                    {
                        queue.Send(message, (MessageQueueTransactionType)Transaction.Instance.InnerTransaction);
                    }
                    else
                    {
                        using (var transaction = new MessageQueueTransaction())
                        {
                            transaction.Begin();
                            queue.Send(message, transaction);
                            transaction.Commit();
                        }
                    }
                }
                else
                {
                    queue.Send(message);
                }

            }
        }

        public override object ReadMessage()
        {
            Message message = null;
            using (var queue = GetQueue())
            {
                // A transactional receive needs both a current Transaction.Instance and an
                // endpoint that asks for a transaction; in every other case the receive is
                // non-transactional.
                if (Transaction.Instance != null && Endpoint.IsNeedTransaction)
                {
                    try
                    {
                        // Waits at most five seconds. A timeout is swallowed and leaves message
                        // null, so an empty queue yields null instead of an exception.
                        message = queue.Receive(new TimeSpan(0, 0, 0, 5),
                            (MessageQueueTransactionType)Transaction.Instance.InnerTransaction);
                    }
                    catch (MessageQueueException ex)
                    {
                        if (ex.MessageQueueErrorCode != MessageQueueErrorCode.IOTimeout)
                        {
                            throw ex;
                        }

                    }
                }
                else
                {
                    try
                    {
                        message = queue.Receive(new TimeSpan(0, 0, 0, 5));
                    }
                    catch (MessageQueueException ex)
                    {
                        if (ex.MessageQueueErrorCode != MessageQueueErrorCode.IOTimeout)
                        {
                            throw ex;
                        }
                    }
                }
            }
            // Reading Body runs the queue's formatter to deserialize the message.
            return message == null ? null : message.Body;
        }

        protected virtual MessageQueue GetQueue()
        {
            var queue = new MessageQueue(Endpoint.Address);
            // Without a FormatterConfig, the queue keeps MessageQueue's default formatter.
            if (Endpoint.FormatterConfig != null)
            {
                queue.Formatter = Endpoint.FormatterConfig.GetMessageFormatter();
            }
            return queue;

        }


        public override void Dispose()
        {
        }
    }
}
