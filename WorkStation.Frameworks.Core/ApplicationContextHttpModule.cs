/*
 * Hooks two request events to manage the CallContext slot that ApplicationContext uses: it clears
 * the slot once session state is available and writes the current context back just before the
 * response content is sent.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Web;

namespace WorkStation.Frameworks.Core
{
    public class ApplicationContextHttpModule : IHttpModule
    {
        #region IHttpModule Members

        public void Dispose()
        {

        }

        public void Init(HttpApplication context)
        {
            context.PostAcquireRequestState += new EventHandler(context_PostAcquireRequestState);
            context.PreSendRequestContent += new EventHandler(context_PreSendRequestContent);
        }

        void context_PreSendRequestContent(object sender, EventArgs e)
        {
            // Current resolves to the session instance when one exists, so that instance is copied
            // into the call context.
            CallContext.SetData(ApplicationContext.ContextKey, ApplicationContext.Current);
        }

        void context_PostAcquireRequestState(object sender, EventArgs e)
        {

            // Drops whatever the thread's call context still holds from earlier work.
            CallContext.SetData(ApplicationContext.ContextKey, null);
        }

        #endregion
    }
}
