/*
 * Describes an MSMQ queue by its path and transaction flag, and creates a missing local queue at
 * construction. It hands out MsmqChannel and MsmqTransaction objects for that queue. Equality by
 * address and flag is what MessageBus.Listen uses to find an existing listener.
 */
using System;
using System.Messaging;

namespace WorkStation.Frameworks.Bus.Msmq
{
    public class MsmqEndpoint : BaseEndpoint
    {
        public string Address { get; set; }

        public FormatterConfiguration FormatterConfig { get; set; }

        public MsmqEndpoint(string address, bool isNeedTransaction) : this(string.Empty, address, isNeedTransaction)
        {

        }

        public MsmqEndpoint(string name, string address, bool isNeedTransaction)
            : base(name)
        {
            // Both values are set before CheckEndpoint, which reads them.
            Address = address;
            IsNeedTransaction = isNeedTransaction;
            CheckEndpoint();
        }

        public override IChannel GetChannel()
        {
            return new MsmqChannel { Endpoint = this };
        }

        public override bool IsSupportTransaction
        {
            get { return true; }
        }

        public override Transaction GetTransaction()
        {
            base.GetTransaction();
            return new MsmqTransaction();
        }


        /// <summary>
        /// Zero disables the alert. Otherwise every message is fetched just to count them, so with
        /// MaxMessageAlert at 100, a queue of 100 messages gives false and 101 gives true.
        /// </summary>
        public override bool IsAlertForMaxMessageCount()
        {
            if (this.MaxMessageAlert == 0)
            {
                return false;
            }
            using (var queue = new MessageQueue(this.Address))
            {
                return queue.GetAllMessages().Length > this.MaxMessageAlert;
            }
        }

        /// <summary>
        /// The name is ignored and addresses compare case-sensitively, so paths differing only in
        /// letter case are unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MsmqEndpoint))
            {
                return false;
            }
            var endpoint = obj as MsmqEndpoint;
            if (this.Address.Equals(endpoint.Address) && this.IsNeedTransaction == endpoint.IsNeedTransaction)
            {
                return true;
            }
            return false;
        }

        #region Help method

        protected virtual void CheckEndpoint()
        {
            MessageQueue queue = null;
            try
            {
                // Only paths starting with a dot, which MSMQ reads as the local machine, are
                // created; other paths are used as given. The queue is created as transactional
                // when IsNeedTransaction is true. It is then polled every 100 ms until it is
                // visible, and only after that is Everyone granted write access.
                if (Address.StartsWith(".") && !MessageQueue.Exists(Address))
                {
                    //Create
                    if (!IsNeedTransaction)
                    {
                        queue = MessageQueue.Create(Address);
                    }
                    else
                    {
                        queue = MessageQueue.Create(Address, true);
                    }
                    //Wait
                    while (!MessageQueue.Exists(Address))
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    queue.
                        SetPermissions("Everyone",
                        MessageQueueAccessRights.WriteMessage,
                        AccessControlEntryType.Allow);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (queue != null)
                {
                    queue.Dispose();
                }
            }
        }

        #endregion
    }
}
