/*
 * Hosts a named message bus. Handles given to Subscribe go into an in-process send pipeline, which
 * Publish and SendTo drive directly. Handles given to Listen go into per-endpoint listeners owned
 * by a Server that is created on first use. The send pipeline is built in the constructor and
 * rebuilt by Reset. Start hands the logger only to handles registered at that moment, so it should
 * follow all Subscribe and Listen calls. Dispose stops the server but keeps it, while Reset also
 * drops it along with every registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonServiceLocator;

using WorkStation.Frameworks.Bus.Extensions;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Handles;
using static WorkStation.Frameworks.Bus.Events.BusEvents;
using static WorkStation.Frameworks.Bus.Pipeline.Events.PipelineEvents;
using WorkStation.Frameworks.Bus.Pipeline.Modules;
using WorkStation.Frameworks.Core;

namespace WorkStation.Frameworks.Bus
{
    public class MessageBus : IBus, IDisposable, IBusDataManager
    {
        /// <summary>
        /// 总线名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Explicit implementations let code holding the bus as IBusDataManager read or replace the
        /// private pipeline and server.
        /// </summary>
        IPipeline IBusDataManager.SendMessagePipeline
        {
            get { return SendMessagePipeline; }
            set { SendMessagePipeline = value; }
        }

        IServer IBusDataManager.Server
        {
            get { return Server; }
            set { Server = value; }
        }

        /// <summary>
        /// 发送消息管道
        /// </summary>
        private IPipeline SendMessagePipeline { get; set; }

        /// <summary>
        /// 消息服务
        /// </summary>
        private IServer Server { get; set; }

        /// <summary>
        /// 日志记录
        /// </summary>
        public Common.Logging.ILog Log { get; set; }

        /// <summary>
        /// 系统队列
        /// </summary>
        public IEndpoint SystemQueue { get; set; }

        /// <summary>
        /// 系统错误队列列
        /// </summary>
        public IEndpoint SystemErrorQueue { get; set; }

        /// <summary>
        /// An empty name is allowed and makes PrepareLog fall back to a logger keyed by the
        /// MessageBus type.
        /// </summary>
        public MessageBus() : this(string.Empty)
        {
        }

        public MessageBus(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
            InitSendMessagePipeline();
        }

        /// <summary>
        /// Handle names must be unique as GetHandle sees them, otherwise this throws before
        /// anything is registered. Handles for the same msgType share one module: the first
        /// matching module is reused, and a new MessageModule is registered only when none exists.
        /// </summary>
        public IBus Subscribe(string msgType, IHandle handle)
        {
            if (this.GetHandle(handle.Name) != null)
            {
                throw new Exception(string.Format("该处理器名称已经使用, 名称【{0}】", handle.Name));
            }
            var modules = SendMessagePipeline.GetModule(msgType);
            var module = modules.FirstOrDefault();
            if (module == null)
            {
                module = new MessageModule(msgType);
                SendMessagePipeline.RegisterModule(module);
            }
            module.Subscribe(handle);
            return this;
        }

        /// <summary>
        /// Listeners are matched with the endpoint's Equals. For MsmqEndpoint, two instances with
        /// the same address and transaction flag therefore share one listener. The handle is
        /// subscribed on that listener's receive pipeline, not on the send pipeline.
        /// </summary>
        public IBus Listen(IEndpoint endpoint, string msgType, IHandle handle)
        {
            if (this.Server == null)
            {
                this.SetupServer();
            }
            var listener = this.Server.Listeners.FirstOrDefault(v => v.Endpoint.Equals(endpoint));
            if (listener == null)
            {
                listener = new MessageListener { Endpoint = endpoint, Bus = this };
                this.Server.RegisterListener(listener);
            }
            listener.Subscribe(msgType, handle);
            return this;
        }

        /// <summary>
        /// 根据消息类型，处理管道
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public List<MessageHandleResult> Publish(object msg)
        {
            // Stays null only when the send pipeline has been set to null through IBusDataManager;
            // otherwise it is whatever the pipeline's Execute returns for this message.
            List<MessageHandleResult> result = null;
            if (this.SendMessagePipeline != null)
            {
                result = SendMessagePipeline.Execute(new BusActionContext
                {
                    Bus = this,
                    Input = msg
                });
            }
            return result;
        }

        public MessageHandleResult SendTo(object msg, string handleName)
        {
            var handle = this.GetHandle(handleName);

            // A missing handle is reported as a result with a null handle rather than thrown, so
            // callers must check the result type.
            if (handle == null)
            {
                return new ExceptionMessageHandleResult(new Exception(string.Format("没有找到处理器，名称【{0}】", handleName)), msg, null);
            }
            return handle.Handle(new BusActionContext
            {
                Bus = this,
                Input = msg
            });
        }

        /// <summary>
        /// Replaces any existing server, along with the listeners registered on it.
        /// </summary>
        public IBus SetupServer()
        {
            this.Server = new Server();
            return this;
        }

        public IBus Start()
        {
            // Logs are assigned before the server starts, so listeners and their handles have a
            // logger before the first message is read.
            this.PrepareLog().StartServer();
            return this;
        }



        public IBus Reset()
        {
            // Stops the running server first, then discards it and rebuilds the send pipeline, so
            // all earlier Subscribe and Listen registrations are lost.
            this.Dispose();
            this.Server = null;
            this.InitSendMessagePipeline();
            return this;
        }

        public void Dispose()
        {
            if (this.Server != null)
            {
                this.Server.Stop();
            }
        }

        #region Help method

        /// <summary>
        /// The execute strategy is resolved from the service locator. If resolving it fails, the
        /// Error callback substitutes a DefaultExecuteStrategy. The three setup extensions are then
        /// run on the new pipeline.
        /// </summary>
        protected void InitSendMessagePipeline()
        {
            SendMessagePipeline = new MessagePipeline
            {
                ExecuteStrategy = MethodPipeline<IExecuteStrategy>.Wrap(() => ServiceLocator.Current.GetInstance<IExecuteStrategy>())
                .Error((args, res) => { res.Result = new DefaultExecuteStrategy(); })
                .Execute().Result
            };
            SendMessagePipeline.SetupExceptionLogHandle();
            SendMessagePipeline.SetupErrorMessageToErrorOrRetryQueueHandle();
            SendMessagePipeline.SetupLogEventHandle();
        }

        /// <summary>
        /// 启动消息服务
        /// </summary>
        /// <returns></returns>
        protected MessageBus StartServer()
        {
            if (this.Server != null)
            {
                this.Server.Start();
            }
            return this;
        }

        /// <summary>
        /// 准备日志 
        /// 需要先创建server
        /// </summary>
        /// <returns></returns>
        protected MessageBus PrepareLog()
        {
            // Compared with string.Empty, so only an empty name selects the type-based logger.
            if (this.Name == string.Empty)
            {
                this.Log = Common.Logging.LogManager.GetLogger<MessageBus>();
            }
            else
            {
                this.Log = Common.Logging.LogManager.GetLogger(Name);
            }
            if (this.Server != null)
            {
                // Only handles present at this moment, in the listeners' receive pipelines and in
                // the send pipeline, get the logger; later subscriptions keep whatever Log they
                // had.
                foreach (IMessageListener listener in this.Server.Listeners)
                {
                    listener.Log = this.Log;
                    listener.ReceiveMessagePipeline.Modules.ToList().ForEach(module =>
                    {
                        module.ProcessHandles.Select(pair => pair.Value).ToList().ForEach(v =>
                        {
                            v.Log = this.Log;
                        });
                    });
                }
            }
            this.SendMessagePipeline.Modules.ToList().ForEach(module =>
            {
                module.ProcessHandles.Select(pair => pair.Value).ToList().ForEach(v =>
                {
                    v.Log = this.Log;
                });
            });
            return this;
        }

        #endregion
    }
}
