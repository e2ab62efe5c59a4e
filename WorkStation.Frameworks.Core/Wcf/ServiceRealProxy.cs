/*
 * A RealProxy that lets a transparent proxy of interface T forward each method call to a fresh WCF
 * channel for the configured endpoint. The call is made by reflection on that channel, the channel
 * is closed on success or aborted on failure, and the outcome, a result or an exception, is
 * returned as a ReturnMessage for the proxy to hand back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using System.ServiceModel.Configuration;

namespace WorkStation.Frameworks.Core.Wcf
{
    /// <summary>
    /// ws服务真实的调用类
    ///          可以采用代理类的方式进行调用
    /// </summary>
    public class ServiceRealProxy<T> : RealProxy
    {
        public ServiceRealProxy(string endpointName)
            : base(typeof(T))
        {
            // A null or empty endpoint name is rejected here rather than at the first call.
            if (string.IsNullOrEmpty(endpointName))
            {
                throw new ArgumentNullException("endpointName");
            }
            _endpointName = endpointName;
        }
        private string _endpointName;

        /// <summary>
        /// 重载Invoke方法
        /// </summary>
        public override IMessage Invoke(IMessage msg)
        {
            // A new channel is created for every call, so no channel state carries over between
            // calls.
            T channel = ServiceProxyFactory.CreateChannel<T>(_endpointName);
            IMethodCallMessage callMessage = (IMethodCallMessage)msg;
            IMethodReturnMessage returnMessage = null;
            // Arguments are copied into a separate array so that ref and out values written by the
            // call can be returned in the ReturnMessage.
            object[] args = new object[callMessage.Args.Length];
            callMessage.Args.CopyTo(args, 0);
            try
            {
                object result = callMessage.MethodBase.Invoke(channel, args);
                returnMessage = new ReturnMessage(result, args, args.Length, callMessage.LogicalCallContext, callMessage);
                ((ICommunicationObject)channel).Close();
            }
            catch (CommunicationException ex)
            {
                ((ICommunicationObject)channel).Abort();
                returnMessage = new ReturnMessage(ex, callMessage);
            }
            catch (TimeoutException ex)
            {
                ((ICommunicationObject)channel).Abort();
                returnMessage = new ReturnMessage(ex, callMessage);
            }
            catch (Exception ex)
            {
                // Whatever the inner exception, the channel is released.
                ((ICommunicationObject)channel).Abort();
                // MethodBase.Invoke wraps an exception thrown by the called method in a
                // TargetInvocationException, so the inner exception, when present, is the one
                // passed back to the caller.
                if (ex.InnerException != null)
                {
                    returnMessage = new ReturnMessage(ex.InnerException, callMessage);
                }
                else
                {
                    returnMessage = new ReturnMessage(ex, callMessage);
                }

            }
            return returnMessage;
        }
    }
}
