/*
 * Runs a background polling loop for one endpoint. BeginListen starts a task that reads messages
 * through the shared BusComponmentManager reader and runs each one through the receive pipeline
 * twice: first wrapped in an OnReceiveMessageEvent, then as the raw message. Synchronous endpoints
 * are processed inline on the loop thread; other endpoints start one task per message, tracked in
 * _hanldeTasks so shutdown can wait for them. Read errors go to OnReceiveError and errors that end
 * the loop go to OnListenError; the constructor wires both to write error LogEvents through the
 * same receive pipeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CommonServiceLocator;

using WorkStation.Frameworks.Bus.Extensions;
using WorkStation.Frameworks.Bus.Pipeline;
using static WorkStation.Frameworks.Bus.Events.BusEvents;
using static WorkStation.Frameworks.Bus.Pipeline.Events.PipelineEvents;
using WorkStation.Frameworks.Bus.Pipeline.Handles;
using WorkStation.Frameworks.Bus.Pipeline.Modules;
using WorkStation.Frameworks.Core;

namespace WorkStation.Frameworks.Bus
{
    public class MessageListener : IMessageListener
    {
        public event Action<IEnumerable<Exception>> OnListenError;

        public event Action<Exception> OnReceiveError;

        public IEndpoint Endpoint { get; set; }

        public IPipeline ReceiveMessagePipeline { get; set; }

        public Common.Logging.ILog Log { get; set; }

        public IBus Bus { get; set; }

        /// <summary>
        /// _task holds the continuation returned by ContinueWith, not the loop task itself, so
        /// waiting on it also waits for error reporting to finish.
        /// </summary>
        protected Task _task;
        protected CancellationToken _token;
        protected CancellationTokenSource _source;
        /// <summary>
        /// Per-message tasks for asynchronous endpoints; only the loop thread adds to and prunes
        /// this list.
        /// </summary>
        protected List<Task> _hanldeTasks;

        public MessageListener()
        {
            this._hanldeTasks = new List<Task>();
            ReceiveMessagePipeline = new MessagePipeline
            {
                ExecuteStrategy = MethodPipeline<IExecuteStrategy>.Wrap(() => ServiceLocator.Current.GetInstance<IExecuteStrategy>())
                .Error((args, res) => { res.Result = new DefaultExecuteStrategy(); })
                .Execute().Result,
            };
            ReceiveMessagePipeline.SetupExceptionLogHandle();
            ReceiveMessagePipeline.SetupErrorMessageToErrorOrRetryQueueHandle();
            ReceiveMessagePipeline.SetupOnReceiveMessageLogHandle();
            ReceiveMessagePipeline.SetupLogEventHandle();
            // Each exception becomes its own error LogEvent, and an empty endpoint name is shown
            // as Empty.
            this.OnListenError += error =>
            {
                error.ToList().ForEach(v =>
                {
                    ReceiveMessagePipeline.Execute(new ActionContext
                    {
                        Input = new LogEvent
                        {
                            LogType = LogEvent.LogTypeEnum.Error,
                            Text = string.Format("Endpoint Name: {0} \r\n Error: {1}", string.IsNullOrEmpty(this.Endpoint.Name) ? "Empty" : this.Endpoint.Name, v.ToString())
                        }
                    });
                });
            };
            this.OnReceiveError += error =>
            {
                ReceiveMessagePipeline.Execute(new ActionContext
                {
                    Input = new LogEvent
                    {
                        LogType = LogEvent.LogTypeEnum.Error,
                        Text = string.Format("Endpoint Name: {0} \r\n Error: {1}", string.IsNullOrEmpty(this.Endpoint.Name) ? "Empty" : this.Endpoint.Name, error.ToString())
                    }
                });
            };
        }

        /// <summary>
        /// Follows the same rules as MessageBus.Subscribe. Names are checked through the owning
        /// Bus, so Bus must be set before subscribing, and one module per msgType is reused.
        /// </summary>
        public virtual IMessageListener Subscribe(string msgType, IHandle handle)
        {
            if (this.Bus.GetHandle(handle.Name) != null)
            {
                throw new Exception(string.Format("该处理器名称已经使用, 名称【{0}】", handle.Name));
            }
            var modules = ReceiveMessagePipeline.GetModule(msgType);
            var module = modules.FirstOrDefault();
            if (module == null)
            {
                module = new MessageModule(msgType);
                ReceiveMessagePipeline.RegisterModule(module);
            }
            module.Subscribe(handle);
            return this;
        }

        public void BeginListen()
        {
            _source = new CancellationTokenSource();
            _token = _source.Token;
            _task = Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    // Only tasks that ran to completion are pruned. Faulted or cancelled ones
                    // stay, so the WaitAll below rethrows their exceptions and the loop ends as
                    // faulted rather than cancelled.
                    _hanldeTasks.RemoveAll(v => v.Status == TaskStatus.RanToCompletion);
                    // Cancellation is checked once per iteration. A stop request therefore takes
                    // effect only after the current read returns and all in-flight handling tasks
                    // finish.
                    if (_token.IsCancellationRequested)
                    {
                        Task.WaitAll(_hanldeTasks.ToArray());
                        // Throwing with the token that was passed to StartNew ends the task as
                        // cancelled, which the continuation does not report.
                        _token.ThrowIfCancellationRequested();
                    }
                    var reader = BusComponmentManager.MessageReader;
                    object message = null;
                    try
                    {
                        // A failed read is reported and leaves message null, so the loop just
                        // polls again.
                        message = reader.ReadMessage(this.Endpoint);
                    }
                    catch (Exception ex)
                    {
                        if (this.OnReceiveError != null)
                        {
                            this.OnReceiveError(ex);
                        }
                    }

                    if (message != null)
                    {
                        if (ReceiveMessagePipeline != null)
                        {
                            // Inline processing keeps messages in read order and blocks further
                            // reads until both pipeline runs finish. An exception thrown here is
                            // not caught inside the loop, so it ends listening and reaches
                            // OnListenError.
                            if (Endpoint.IsSynchronization)
                            {
                                ReceiveMessagePipeline.Execute(new BusActionContext
                                {
                                    Bus = this.Bus,
                                    Input = new OnReceiveMessageEvent
                                    {
                                        Endpoint = Endpoint,
                                        Message = message,
                                    },
                                });
                                ReceiveMessagePipeline.Execute(new BusActionContext
                                {
                                    Bus = this.Bus,
                                    Input = message,
                                });
                            }
                            else
                            {
                                // The message is passed as task state. The two pipeline runs still
                                // happen in order within the task, but different messages may be
                                // handled concurrently.
                                _hanldeTasks.Add(Task.Factory.StartNew((object msg) =>
                                {
                                    ReceiveMessagePipeline.Execute(new BusActionContext
                                    {
                                        Bus = this.Bus,
                                        Input = new OnReceiveMessageEvent
                                        {
                                            Endpoint = Endpoint,
                                            Message = msg,
                                        },
                                    });
                                    ReceiveMessagePipeline.Execute(new BusActionContext
                                    {
                                        Bus = this.Bus,
                                        Input = msg,
                                    });
                                }, message));
                            }
                        }
                    }
                }
            }, _token).ContinueWith(v =>
                {
                    // OperationCanceledException entries are dropped so a normal stop is not
                    // reported. Other errors reach OnListenError, and the loop is not restarted.
                    if (v.IsFaulted)
                    {
                        List<Exception> exceptions = v.Exception.InnerExceptions
                            .Where(exception => !(exception is OperationCanceledException))
                            .ToList();
                        if (this.OnListenError != null)
                        {
                            this.OnListenError(exceptions);
                        }
                    }
                });
        }

        public void StopListen()
        {
            // Throws if BeginListen was never called, because _source and _task are only created
            // there.
            _source.Cancel();
            _task.Wait();
            _task.Dispose();
        }
    }
}
