/*
 * Transaction context for MSMQ whose inner object is a MessageQueueTransactionType. The
 * constructor picks Automatic when an ambient System.Transactions transaction exists on the thread
 * and Single otherwise. The base constructor makes this object the thread's current bus
 * Transaction, and Dispose clears it.
 */
using System;
using System.Messaging;
using System.Transactions;

namespace WorkStation.Frameworks.Bus.Msmq
{
    public class MsmqTransaction : Transaction
    {
        protected MessageQueueTransactionType _trans;

        /// <summary>
        /// 内部消息交换事务对象
        /// </summary>
        public override object InnerTransaction
        {
            get
            {
                return _trans;
            }
            // The setter casts, so any value other than a MessageQueueTransactionType throws
            // InvalidCastException.
            protected set
            {
                _trans = (MessageQueueTransactionType)value;
            }
        }

        public MsmqTransaction()
            : base()
        {
            // 创建消息队列事务
            _trans = System.Transactions.Transaction.Current != null ? MessageQueueTransactionType.Automatic : MessageQueueTransactionType.Single;

            
        }

        public override void Commit()
        {
            
        }

        public override void Dispose()
        {
            base.Dispose();
        }

    }
}
