/*
 * Base for endpoints that couples a name, a message-count alert threshold and transaction
 * settings. Transaction use is gated by IsSupportTransaction: when it is false, IsNeedTransaction
 * reads false and GetTransaction throws. As a result, callers that check IsNeedTransaction first
 * never ask such an endpoint for a transaction.
 */
using System;

namespace WorkStation.Frameworks.Bus
{
    public abstract class BaseEndpoint : IEndpoint
    {
        #region IEndpoint 成员

        /// <summary>
        /// 获取通道
        /// </summary>
        public abstract IChannel GetChannel();

        /// <summary>
        /// Throws only for endpoints without transaction support; otherwise this base returns null,
        /// so a supporting subclass has to override it to supply a real transaction.
        /// </summary>
        public virtual Transaction GetTransaction()
        {
            if (!IsSupportTransaction)
                throw new NotSupportedException(string.Format("当前Endpoint【类型：{0}】不支持事务",this.GetType().FullName));
            return null;
        }

        public string Name { get; set; }

        /// <summary>
        /// 是否需要事务
        /// </summary>
        protected bool _isNeedTransaction;
        /// <summary>
        /// 是否需要事务
        /// </summary>
        public bool IsNeedTransaction
        {
            get
            {
                // The stored flag is ignored unless transactions are supported, so setting true on
                // an endpoint without support still reads false.
                if (!IsSupportTransaction)
                    return false;
                return _isNeedTransaction;
            }
            set{_isNeedTransaction = value;}
        }

        /// <summary>
        /// 是否支持事务
        /// </summary>
        public abstract bool IsSupportTransaction { get; }

        public int MaxMessageAlert { get; set; }

        public bool IsSynchronization { get; set; }

        /// <summary>
        /// Endpoints built without a name are called "Empty" and start with a MaxMessageAlert of 0.
        /// </summary>
        public BaseEndpoint()
            : this("Empty")
        { }
        public BaseEndpoint(string name)
        {
            Name = name;
            MaxMessageAlert = 0;
        }
        /// <summary>
        /// 是否超过预存数量
        /// </summary>
        public abstract bool IsAlertForMaxMessageCount();

        #endregion
    }
}
