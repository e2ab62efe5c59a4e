/*
 * Provides one shared string-keyed bag per web session, or per logical call context when there is
 * no session, created the first time Current is read. ApplicationContextHttpModule clears and
 * refills the CallContext slot during each request.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Web;

namespace WorkStation.Frameworks.Core
{
    /// <summary>
    /// Where the request has session state the context is kept there, otherwise in the remoting
    /// CallContext.
    /// ILogicalThreadAffinative lets that CallContext entry flow with the logical call.
    /// </summary>
    [Serializable]
    public class ApplicationContext : Dictionary<string, object>,
                                      ILogicalThreadAffinative,
                                      IDisposable
    {
        /// <summary>
        /// A single process-wide lock guards the check-then-create in both branches, so two
        /// requests on one session cannot each create a context; it also serializes creation across
        /// all sessions.
        /// </summary>
        public static object LOCK_OBJECT = new object();
        public const string ContextKey = "WorkStation.Frameworks.Core.ApplicationContext";
        private ApplicationContext()
        {

        }
        /// <summary>
        /// Rebuilds the dictionary during deserialization, as Dictionary's ISerializable support
        /// requires.
        /// </summary>
        protected ApplicationContext(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        /// <summary>
        /// ApplicationContext实例
        /// </summary>
        public static ApplicationContext Current
        {
            get
            {
                if (HttpContext.Current != null && HttpContext.Current.Session != null)
                {
                    lock (LOCK_OBJECT)
                    {
                        if (HttpContext.Current.Session[ContextKey] == null)
                            HttpContext.Current.Session[ContextKey] = new ApplicationContext();
                    }
                    // The read happens after the lock is released, and when a session is present
                    // the CallContext slot is never consulted.
                    return HttpContext.Current.Session[ContextKey] as ApplicationContext;
                   
                }
                lock (LOCK_OBJECT) 
                {

                    if (CallContext.GetData(ApplicationContext.ContextKey) == null)
                        CallContext.SetData(ApplicationContext.ContextKey, new ApplicationContext());
                }
                // Outside a session the context lives in CallContext, so each logical call gets
                // its own instance.
                return CallContext.GetData(ApplicationContext.ContextKey) as ApplicationContext;
            }
        }
        #region IDisposable Members
        public void Dispose()
        {
            // Disposes every IDisposable value but leaves the entries in place, so the disposed
            // objects can still be reached by key afterwards.
            foreach (KeyValuePair<string, object> pair in this)
            {
                if (pair.Value is IDisposable)
                {
                    (pair.Value as IDisposable).Dispose();
                }
            }
        }

        #endregion

    }
}
