/*
 * Integration tests for the message bus over queues. The static constructor points
 * System.Messaging at the RabbitMQ provider and starts a local broker if nothing listens on port
 * 5672, and each test instance's constructor initializes the service locator from a bus container
 * file. Tests create uniquely named queues with Queue, write to them through DefaultSender, read
 * them back with DefaultReader, and drive MessageBus instances through Listen or Subscribe, Start,
 * Publish and Reset. RecordingHandle keeps one static collection for all tests, so buses built
 * from configuration report the orders they handle there and a test waits for its own amount.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Common.Logging;
using Common.Logging.Simple;
using WorkStation.Frameworks.Bus;
using WorkStation.Frameworks.Bus.Configuration;
using WorkStation.Frameworks.Bus.Extensions;
using WorkStation.Frameworks.Bus.Msmq;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Events;
using WorkStation.Frameworks.ServiceContainer;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    /// <summary>
    /// Resolved from the service container by the bus configuration; records what it handles.
    /// </summary>
    public class RecordingHandle : BusMessageHandle
    {
        /// <summary>
        /// Static, so it is shared by every RecordingHandle instance and every test; orders left by
        /// one test stay here until some later WaitFor takes them.
        /// </summary>
        public static BlockingCollection<Order> Received = new BlockingCollection<Order>();

        public RecordingHandle() : base("recording")
        {
        }

        protected override MessageHandleResult InnerHandle(ActionContext context)
        {
            Received.Add((Order)context.Input);
            return new SuccessMessageHandleResult(context.Input);
        }

        public static bool WaitFor(int amount)
        {
            Order order;
            // Takes items one at a time and discards orders with other amounts, waiting up to 30
            // seconds for each take, so it returns false only after 30 seconds with no new item;
            // for example, with 8 and then 9 queued, WaitFor(9) drops 8 and returns true.
            while (Received.TryTake(out order, TimeSpan.FromSeconds(30)))
            {
                if (order.Amount == amount) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The queue tests run on Mono's System.Messaging over a local RabbitMQ broker, started here
    /// when it is not running.
    /// </summary>
    public class QueueTests
    {
        static QueueTests()
        {
            // Set in the static constructor so the provider is chosen before any test touches
            // System.Messaging.
            Environment.SetEnvironmentVariable("MONO_MESSAGING_PROVIDER", "Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ");
            if (!BrokerListening())
            {
                // The broker is started detached, then polled every 500 ms for up to 60 seconds;
                // if it is still not listening, the constructor returns anyway and the tests fail
                // on their queue calls.
                Process.Start("rabbitmq-server", "-detached").WaitForExit();
                var deadline = DateTime.Now.AddSeconds(60);
                while (!BrokerListening() && DateTime.Now < deadline) Thread.Sleep(500);
            }
        }

        public QueueTests()
        {
            // xUnit creates a new instance for each test, so the locator is initialized again
            // before every test.
            new ServiceContainerConfiguration
            {
                ContainerProviderType = "WorkStation.Frameworks.ServiceContainer.Unity.UnityContainerProvider, WorkStation.Frameworks.ServiceContainer.Unity",
                ItemConfigs = new ServiceContainerItemConfigurationCollection { Configs = { new ServiceContainerItemConfiguration { Name = "bus", FilePath = "Configs/bus.unity.config" } } }
            }.InitServiceLocator();
        }

        static bool BrokerListening()
        {
            try
            {
                // The connection is only opened and disposed; any SocketException counts as no
                // broker.
                using (new TcpClient("127.0.0.1", 5672)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        static MsmqEndpoint Queue(bool isNeedTransaction, bool isSynchronization = true)
        {
            // The "N" format gives 32 hex digits with no hyphens, so every call makes a new
            // private queue and tests never read each other's messages.
            var name = "ws_" + Guid.NewGuid().ToString("N");
            return new MsmqEndpoint(name, @"localhost\private$\" + name, isNeedTransaction) { FormatterConfig = new BinaryFormatterConfiguration(), IsSynchronization = isSynchronization };
        }

        static void Send(IEndpoint endpoint, object msg)
        {
            new DefaultSender().SendMessage(new List<IEndpoint> { endpoint }, new BusActionContext { Input = msg });
        }

        static BusConfiguration Configuration(string busName)
        {
            return WorkStation.Frameworks.Configuration.ConfigurationManager.GetConfiguration<BusSettingConfiguration>().BusCollection[busName];
        }

        [Fact]
        public void ListenerHandlesQueuedMessagesUntilReset()
        {
            var log = new CapturingLoggerFactoryAdapter();
            LogManager.Adapter = log;
            var tx = Queue(true);
            var plain = Queue(false, false);
            var handled = new BlockingCollection<int>();
            var secondHandled = new ManualResetEventSlim();
            var bus = new MessageBus("listen")
                .Listen<Order>(tx, (c, h) => { handled.Add(((Order)c.Input).Amount); return new SuccessMessageHandleResult(c.Input); }, "txHandle")
                .Listen<Order>(plain, (c, h) =>
                {
                    var amount = ((Order)c.Input).Amount;
                    // The first message waits for the second: only handles running on tasks get there.
                    handled.Add(amount == 2 ? (secondHandled.Wait(TimeSpan.FromSeconds(30)) ? 2 : -2) : amount);
                    if (amount == 3) secondHandled.Set();
                    return new SuccessMessageHandleResult(c.Input);
                }, "plainHandle")
                .Start();

            Send(tx, new Order { Amount = 1 });
            Send(plain, new Order { Amount = 2 });
            Send(plain, new Order { Amount = 3 });
            var got = new List<int>();
            int value;
            while (got.Count < 3 && handled.TryTake(out value, TimeSpan.FromSeconds(40))) got.Add(value);

            // Sorted because the order of handling across the two queues is not fixed.
            Assert.Equal(new[] { 1, 2, 3 }, got.OrderBy(v => v));
            bus.Reset();
            // Each received message is also raised as an OnReceiveMessageEvent and logged.
            Assert.Contains(log.LoggerEvents, v => v.Level == LogLevel.Info && v.RenderedMessage.Contains(tx.Name));
            // After Reset nothing consumes the queue, so order 4 stays there and is read back
            // directly.
            Send(tx, new Order { Amount = 4 });
            Assert.Equal(4, ((Order)new DefaultReader().ReadMessage(tx)).Amount);
        }

        [Fact]
        public void SenderWritesToEveryEndpointOfOneType()
        {
            var first = Queue(true);
            var second = Queue(false);

            new DefaultSender().SendMessage(new List<IEndpoint> { first, second }, new BusActionContext { Input = new Order { Amount = 5 } });

            Assert.Equal(5, ((Order)new DefaultReader().ReadMessage(first)).Amount);
            Assert.Equal(5, ((Order)new DefaultReader().ReadMessage(second)).Amount);
            // Assert.Throws requires exactly Exception, first for an empty endpoint list and then
            // for a list that mixes endpoint types.
            Assert.Throws<Exception>(() => new DefaultSender().SendMessage(new List<IEndpoint>(), new BusActionContext()));
            Assert.Throws<Exception>(() => new DefaultSender().SendMessage(new List<IEndpoint> { first, new OtherEndpoint() }, new BusActionContext()));
        }

        /// <summary>
        /// A minimal endpoint of another type; if its GetChannel were reached, the
        /// NotSupportedException would fail the exact Exception check above.
        /// </summary>
        class OtherEndpoint : BaseEndpoint
        {
            public override IChannel GetChannel() { throw new NotSupportedException(); }
            public override bool IsSupportTransaction { get { return false; } }
            public override bool IsAlertForMaxMessageCount() { return false; }
        }

        [Fact]
        public void FailedMessagesGoToTheErrorQueueAndRetriesBackToTheirHandle()
        {
            var errors = Queue(false);
            var retries = Queue(false);
            var calls = new BlockingCollection<int>();
            var bus = new MessageBus("errors");
            // The first subscriber always throws, so its error is written to the errors queue,
            // while the second returns a retry result on its first call and success after that.
            bus.Subscribe<Order>((c, h) => { throw new InvalidOperationException("broken"); }, errors, "failing")
               .Subscribe<Order>(new BusMessageHandle("retrying") { RetryQueueEndpoint = retries }.RegisterHandle((c, h) =>
               {
                   calls.Add(((Order)c.Input).Amount);
                   return calls.Count == 1 ? new RetryMessageHandleResult(new TimeoutException("later"), c.Input, h) : (MessageHandleResult)new SuccessMessageHandleResult(c.Input);
               }))
               .Listen<ErrorMessage>(retries, new RetryHandle("retry"));

            bus.Publish(new Order { Amount = 6 });

            // Read right after Publish and before Start, so the error message is already in the
            // queue at this point.
            var error = (ErrorMessage)new DefaultReader().ReadMessage(errors);
            Assert.Equal("failing", error.HandleName);
            Assert.False(error.IsRetry);
            Assert.Contains("broken", error.Error);
            Assert.Equal(6, ((Order)error.Message).Amount);
            bus.Start();
            int retried;
            // The first take does not wait because the first call ran during Publish; the second
            // waits up to 30 seconds for the retry listener to run the handle again after Start.
            Assert.True(calls.TryTake(out retried) && calls.TryTake(out retried, TimeSpan.FromSeconds(30)));
            Assert.Equal(6, retried);
            bus.Reset();
        }

        [Fact]
        public void InnerSendMessageEventWritesToItsEndpoint()
        {
            var queue = Queue(false);
            var pipeline = new MessagePipeline().SetupInnerSendMessageHandle();

            pipeline.Execute(new ActionContext { Input = new PipelineEvents.InnerSendMessageEvent { Endpoint = queue, Message = new Order { Amount = 7 } } });

            Assert.Equal(7, ((Order)new DefaultReader().ReadMessage(queue)).Amount);
        }

        [Fact]
        public void ConfiguredBusForwardsPublishedMessagesToItsListener()
        {
            // The "configured" bus comes from the configuration file; its listener resolves
            // RecordingHandle through the container, and Configure also registers a handle named
            // receive_RetryHandle.
            var bus = Configuration("configured").Configure(new MessageBus());
            bus.Start();

            bus.Publish(new Order { Amount = 8 });

            Assert.True(RecordingHandle.WaitFor(8));
            Assert.NotNull(bus.GetHandle("receive_RetryHandle"));
            bus.Reset();
        }

        [Fact]
        public void RemoteSubscriptionForwardsTheSourceQueueToTheSubscriber()
        {
            var busA = Configuration("busA").Configure(new MessageBus());
            busA.Start();
            var busB = Configuration("busB").Configure(new MessageBus());
            busB.Start();
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs/bus.config");
            var deadline = DateTime.Now.AddSeconds(30);
            while (!File.ReadAllText(file).Contains("_busB_Endpoint") && DateTime.Now < deadline) Thread.Sleep(200);
            // The subscription is saved to the file, not only to the cached configuration.
            var saved = XDocument.Load(file).Descendants().First(v => v.Name.LocalName == "bus" && (string)v.Attribute("name") == "busA").Descendants().ToList();
            // Exactly one listener of busA must end with _busB; its endpoint is named after it
            // plus _Endpoint and its setting must name the ws_b_inbox queue.
            var listener = saved.Single(v => v.Name.LocalName == "listener" && ((string)v.Attribute("name")).EndsWith("_busB"));
            Assert.Equal("published", (string)listener.Attribute("endpointName"));
            Assert.Contains(saved, v => v.Name.LocalName == "endpoint" && (string)v.Attribute("name") == (string)listener.Attribute("name") + "_Endpoint"
                && ((string)v.Attribute("setting")).Contains("ws_b_inbox"));

            // Reset and Configure again so busA picks up the saved listener; an order sent to the
            // "published" endpoint then has to reach RecordingHandle through the forwarding.
            busA.Reset();
            Configuration("busA").Configure(busA);
            busA.Start();
            Send(((IBusDataManager)busA).Server.Listeners.First(v => v.Endpoint.Name == "published").Endpoint, new Order { Amount = 9 });

            Assert.True(RecordingHandle.WaitFor(9));
            busA.Reset();
            busB.Reset();
        }
    }
}
