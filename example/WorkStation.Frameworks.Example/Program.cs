/*
 * Runs a configured bus from start to finish. It initializes the service container, builds the bus
 * named "example" from the bus settings, adds an in-process handle for strings, starts the bus and
 * publishes two messages. The string reaches the lambda directly; the Greeting is meant for
 * PrintHandle, which sets a static event. The main thread waits on that event for up to 30
 * seconds, then resets the bus and exits the process.
 */
using System;
using System.Threading;
using WorkStation.Frameworks.Bus;
using WorkStation.Frameworks.Bus.Configuration;
using WorkStation.Frameworks.Bus.Extensions;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Configuration;
using WorkStation.Frameworks.ServiceContainer;

namespace WorkStation.Frameworks.Example
{
    /// <summary>
    /// Marked serializable so a serializing formatter can write it to a queue.
    /// </summary>
    [Serializable]
    public class Greeting
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// The queue listener's handle, resolved from the service container by name.
    /// </summary>
    public class PrintHandle : BusMessageHandle
    {
        /// <summary>
        /// Static, so Main can wait on it although the container creates the handle instance; it
        /// starts unsignaled.
        /// </summary>
        public static ManualResetEvent Received = new ManualResetEvent(false);

        /// <summary>
        /// The base receives "printHandle", the name this handle is registered under.
        /// </summary>
        public PrintHandle() : base("printHandle")
        {
        }

        protected override MessageHandleResult InnerHandle(ActionContext context)
        {
            // The cast assumes only Greeting messages reach this handle; any other input throws
            // InvalidCastException.
            Console.WriteLine("Queue listener received: " + ((Greeting)context.Input).Text);
            Received.Set();
            return new SuccessMessageHandleResult(context.Input);
        }
    }

    public class Program
    {
        public static void Main()
        {
            // Runs before the bus is configured, because PrintHandle is resolved from the service
            // container.
            ConfigurationManager.GetConfiguration<ServiceContainerConfiguration>().InitServiceLocator();

            var bus = ConfigurationManager.GetConfiguration<BusSettingConfiguration>().BusCollection["example"].Configure(new MessageBus());
            // The handle is named "printText" and runs for string messages, echoing the input as a
            // success.
            bus.Subscribe<string>((context, handle) =>
            {
                Console.WriteLine("In-process handle received: " + context.Input);
                return new SuccessMessageHandleResult(context.Input);
            }, "printText");
            bus.Start();

            bus.Publish("Hello, bus");
            bus.Publish(new Greeting { Text = "Hello through the queue" });
            // The wait is bounded and its result is ignored, so the program still ends if the
            // queued message never arrives.
            PrintHandle.Received.WaitOne(TimeSpan.FromSeconds(30));

            bus.Reset();
            Console.WriteLine("Bus stopped.");
            // Mono's RabbitMQ messaging provider keeps foreground threads alive after the queues are used.
            Environment.Exit(0);
        }
    }
}
