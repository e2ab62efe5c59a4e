/*
 * Runs one call against a WCF service through a channel from ServiceProxyFactory and then releases
 * that channel. Each overload checks that the channel is an ICommunicationObject, runs the
 * delegate, aborts the channel on timeout or communication failures before rethrowing, and closes
 * it in finally on every path. The overloads without an endpoint name derive it from the channel
 * type name, the same way ServiceProxyFactory.CreateChannel does.
 */
using System;
using System.ServiceModel;
using System.Collections.Concurrent;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

namespace WorkStation.Frameworks.Core.Wcf
{
    /// <summary>
    /// 服务执行调用方法类
    /// </summary>
    public class ServiceInvoker
    {
        /// <summary>
        /// 调用服务方法
        /// </summary>
        public static void Invoke<TChannel>(Action<TChannel> funcation, string endpointName)
        {
            TChannel callObj = ServiceProxyFactory.CreateChannel<TChannel>(endpointName);
            // Channels from ChannelFactory implement ICommunicationObject; this check also rejects
            // the default value CreateChannel returns when the cached factory has another channel
            // type.
            if (!(callObj is ICommunicationObject))
            {
                throw new Exception(string.Format("【{0}】is not impletements the ICommunicationObject interface.", typeof(TChannel).FullName));
            }
            ICommunicationObject commu_client = (ICommunicationObject)callObj;
            try
            {
                funcation(callObj);
            }
            catch (TimeoutException localException)
            {
                // A timed-out or faulted channel is aborted before the exception is rethrown; the
                // finally block still calls Close afterwards.
                commu_client.Abort();
                throw localException;
            }
            catch (CommunicationException localException)
            {
                commu_client.Abort();
                throw localException;
            }
            finally
            {
                // Runs after success, after any other exception, and after an Abort alike.
                commu_client.Close();
            }
        }

        /// <summary>
        /// 调用服务方法
        /// </summary>
        /// <exception cref="System.Exception">当TChannel不是虚拟调用代理类的时候，引发异常</exception>
        /// <remarks>配置文件的endpoint的name属性，可以用去掉I的TChannel名称</remarks>
        public static void Invoke<TChannel>(Action<TChannel> funcation)
        {
            // Drops the first character of the interface name, so IUserServices is looked up as
            // the endpoint UserServices.
            var name = typeof(TChannel).Name.Substring(1);
            Invoke<TChannel>(funcation, name);
        }
        /// <summary>
        /// 调用Wcf服务方法
        /// </summary>
        public static TResult Invoke<TChannel, TResult>(Func<TChannel, TResult> funcation, string endpointName)
        {
            TChannel callObj = ServiceProxyFactory.CreateChannel<TChannel>(endpointName);
            if (!(callObj is ICommunicationObject))
            {
                throw new Exception(string.Format("【{0}】is not impletements the ICommunicationObject interface.", typeof(TChannel).FullName));
            }
            ICommunicationObject commu_client = (ICommunicationObject)callObj;
            try
            {
                // The result reaches the caller only after the finally block has closed the
                // channel.
                return funcation(callObj);
            }
            catch (TimeoutException localException)
            {
                commu_client.Abort();
                throw localException;
            }
            catch (CommunicationException localException)
            {
                commu_client.Abort();
                throw localException;
            }
            finally
            {
                commu_client.Close();
            }
        }

        /// <summary>
        /// 调用服务方法
        /// </summary>
        /// <exception cref="System.Exception">当TChannel不是虚拟调用代理类的时候，引发异常</exception>
        /// <remarks>配置文件的endpoint的name属性，可以用去掉I的TChannel名称</remarks>
        public static TResult Invoke<TChannel, TResult>(Func<TChannel, TResult> funcation)
        {
            var name = typeof(TChannel).Name.Substring(1);
            return Invoke(funcation, name);
        }
    }
}
