using System;
using System.Messaging;

namespace WorkStation.Frameworks.Bus
{
    /// <summary>
    /// 交易上下文
    /// </summary>
    public abstract class Transaction : ITransaction, IDisposable
    {
        /// <summary>
        /// 线程独享的交易对象
        /// </summary>
        [ThreadStatic]
        public static Transaction Instance;

        /// <summary>
        ///  构 造 函 数
        /// </summary>
        public Transaction()
        {
            // Each new transaction replaces the current thread's Instance, so creating one inside
            // another hides the outer one.
            Instance = this;
        }

        /// <summary>
        /// 内部交易对象
        /// </summary>
        public virtual object InnerTransaction { get;  protected set; }

        public abstract void Commit();

        /// <summary>
        /// 释放当前线程的交易对象
        /// </summary>
        public virtual void Dispose()
        {
            // Clears the thread's Instance whichever transaction it currently points to.
            Instance = null;            
        }
    }
}
