/*
 * Tests MessageBus through its public members. The tests cover which subscribed handles Publish
 * runs and in what order, SendTo by handle name, how a failing handle is reported through the
 * exception event and the log, whether an async handle runs off the calling thread, and how log
 * events map to log levels. They also round-trip setting strings through XML filters and MSMQ
 * endpoints. Each test builds its own bus, and tests that check logging replace the global
 * LogManager.Adapter with a capturing adapter.
 */
using System;
using System.Linq;
using System.Threading;
using Common.Logging;
using Common.Logging.Simple;
using WorkStation.Frameworks.Bus;
using WorkStation.Frameworks.Bus.Configuration;
using WorkStation.Frameworks.Bus.Extensions;
using WorkStation.Frameworks.Bus.Msmq;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Events;
using WorkStation.Frameworks.Bus.Pipeline.Filters;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    [Serializable]
    public class Order
    {
        /// <summary>
        /// The lambda filter in the publish test selects on Amount.
        /// </summary>
        public int Amount { get; set; }
    }

    public class BusTests
    {
        [Fact]
        public void PublishRunsTheMatchingHandlesAndReturnsTheirResults()
        {
            var bus = new MessageBus("publish");
            // Three handles are subscribed: "big" for Orders over 10, "all" for every Order, and
            // "xml" for strings that contain an /order/item node.
            bus.Subscribe<Order>((c, h) => new SuccessMessageHandleResult(c.Input, "big"), new LambdaFilter { Expression = m => ((Order)m).Amount > 10 }, "big")
               .Subscribe<Order>((c, h) => new SuccessMessageHandleResult(c.Input, "all"), "all")
               .Subscribe<string>((c, h) => new SuccessMessageHandleResult(c.Input, "xml"), new XmlFilterCreator().CreatorFilter("xml:/order/item"), "xml");

            // Amount 20 passes the filter, so both Order handles run in subscription order: big,
            // then all.
            Assert.Equal(new[] { "big", "all" }, bus.Publish(new Order { Amount = 20 }).Select(v => v.Text));
            // Amount 5 fails Amount > 10, which leaves only "all".
            Assert.Equal(new[] { "all" }, bus.Publish(new Order { Amount = 5 }).Select(v => v.Text));
            // The string contains /order/item, so only the xml handle runs, and no Order handle
            // receives a string.
            Assert.Equal(new[] { "xml" }, bus.Publish("<order><item/></order>").Select(v => v.Text));
            // Without an item element, the XML filter rejects the string, no handle runs and the
            // list is empty.
            Assert.Empty(bus.Publish("<order/>"));
            // "all" is already used under Order, so reusing it under string must throw;
            // Assert.Throws checks the exact type, so this must be a plain Exception.
            Assert.Throws<Exception>(() => bus.Subscribe<string>(new BusMessageHandle("all")));
        }

        [Fact]
        public void SendToHandsTheMessageToOneHandleByName()
        {
            var bus = new MessageBus();
            bus.Subscribe<Order>((c, h) => new SuccessMessageHandleResult(c.Input, h.Name), "first")
               .Subscribe<Order>((c, h) => new SuccessMessageHandleResult(c.Input, h.Name), "second");

            // Each handle echoes its own name, so the text shows which one ran.
            Assert.Equal("second", bus.SendTo(new Order(), "second").Text);
            // An unknown name produces an ExceptionMessageHandleResult instead of a thrown
            // exception, and its message names the handle that was asked for.
            var missing = Assert.IsType<ExceptionMessageHandleResult>(bus.SendTo(new Order(), "none"));
            Assert.Contains("none", missing.Exception.Message);
        }

        [Fact]
        public void FailingHandleRaisesTheExceptionEventAndIsLogged()
        {
            var log = new CapturingLoggerFactoryAdapter();
            // The capturing adapter replaces the process-wide one, so the error logged for the
            // failing handle can be inspected.
            LogManager.Adapter = log;
            var bus = new MessageBus("errors");
            // The watcher sets this when the exception event reaches it; it stays null if the
            // event is never raised.
            PipelineEvents.OnHandleExceptionEvent raised = null;
            bus.Subscribe<Order>((c, h) => { throw new InvalidOperationException("bad order"); }, "failing")
               .Subscribe<PipelineEvents.OnHandleExceptionEvent>((c, h) =>
               {
                   raised = (PipelineEvents.OnHandleExceptionEvent)c.Input;
                   return new SuccessMessageHandleResult(c.Input);
               }, "watcher")
               .Start();

            // The thrown exception becomes the single result instead of escaping Publish.
            var result = Assert.IsType<ExceptionMessageHandleResult>(bus.Publish(new Order()).Single());

            // The event carries the same result object returned to the caller, not a copy.
            Assert.Same(result, raised.Exception.Single());
            // Exactly one Error-level entry must exist, holding the original exception and naming
            // the handle.
            var logged = log.LoggerEvents.Single(v => v.Level == LogLevel.Error);
            Assert.IsType<InvalidOperationException>(logged.Exception);
            Assert.Contains("failing", logged.RenderedMessage);
        }

        [Fact]
        public void AsyncHandleRunsOnATask()
        {
            var bus = new MessageBus();
            bus.Subscribe<Order>((c, h) => new SuccessMessageHandleResult(c.Input, "sync"), "sync");
            // The async handle is added directly to the Order module of the send pipeline, reached
            // through IBusDataManager.
            var module = ((IBusDataManager)bus).SendMessagePipeline.GetModule(typeof(Order)).Single();
            module.AsyncSubscribe((c, h) => new SuccessMessageHandleResult(c.Input, Thread.CurrentThread.ManagedThreadId.ToString()), "async", null);

            // DefaultExecuteStrategy appends async results after all synchronous ones, so the sync
            // result is at index 0 and the async result at index 1 whichever finishes first.
            var results = bus.Publish(new Order());

            Assert.Equal("sync", results[0].Text);
            // The async handle reports its thread id, which must differ from the test thread's id.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId.ToString(), results[1].Text);
        }

        [Fact]
        public void LogEventIsLoggedAtItsLevel()
        {
            var log = new CapturingLoggerFactoryAdapter();
            LogManager.Adapter = log;
            var bus = new MessageBus("log").Start();
            var pipeline = ((IBusDataManager)bus).SendMessagePipeline;

            // The log events go straight into the send pipeline without passing through Publish.
            pipeline.Execute(new ActionContext { Input = new PipelineEvents.LogEvent { LogType = PipelineEvents.LogEvent.LogTypeEnum.Debug, Text = "debug text" } });
            pipeline.Execute(new ActionContext { Input = new PipelineEvents.LogEvent { LogType = PipelineEvents.LogEvent.LogTypeEnum.Information, Text = "info text" } });

            // Debug maps to Debug and Information maps to Info, in the order sent, and no other
            // entries may appear.
            Assert.Equal(new[] { "Debug", "Info" }, log.LoggerEvents.Select(v => v.Level.ToString()));
            // The text is logged unchanged as the rendered message.
            Assert.Equal("info text", log.LastEvent.RenderedMessage);
        }

        [Fact]
        public void XmlFilterCreatorTurnsASettingIntoAFilterAndBack()
        {
            var creator = new XmlFilterCreator();
            // A setting is "xml:" followed by XPath expressions separated by ";"; the empty piece
            // from ";;" is dropped, as the round trip below shows.
            var filter = creator.CreatorFilter("xml:/a;;/a/b");

            // Only strings that start with the xml prefix are accepted, and null gives false
            // instead of throwing.
            Assert.True(creator.CanTranslate("xml:/a") && !creator.CanTranslate("msmq:/a") && !creator.CanTranslate(null));
            // Every path must be present: "<a/>" has /a but not /a/b and is rejected below.
            Assert.True(filter.IsMatched("<a><b/></a>"));
            // A missing /a/b, text that is not XML and a non-string message all give false instead
            // of an error.
            Assert.False(filter.IsMatched("<a/>") || filter.IsMatched("not xml") || filter.IsMatched(1));
            // Writing back puts one separator between the two kept paths.
            Assert.Equal("xml:/a;/a/b", creator.CreateConfigString(filter));
        }

        [Fact]
        public void MsmqAddressTranslatorTurnsASettingIntoAnEndpointAndBack()
        {
            var translator = new MsmqAddressTranslator();
            // A setting is "msmq:" followed by Key=Value pairs separated by ";".
            var setting = @"msmq:Address=localhost\private$\orders;IsNeedTransaction=true;MaxMessageAlert=3;IsSynchronization=true";

            // The cast assumes an msmq setting yields an MsmqEndpoint.
            var endpoint = (MsmqEndpoint)translator.TranslateToEndpoint(setting);

            Assert.Equal(@"localhost\private$\orders", endpoint.Address);
            Assert.True(endpoint.IsNeedTransaction && endpoint.IsSynchronization);
            Assert.Equal(3, endpoint.MaxMessageAlert);
            // Writing back reproduces the input exactly, so the key order and spelling here must
            // match what TranslateToSetting emits.
            Assert.Equal(setting, translator.TranslateToSetting(endpoint));
            // A setting with only the address throws, and so does one without Address.
            Assert.Throws<Exception>(() => translator.TranslateToEndpoint(@"msmq:Address=localhost\private$\orders"));
            Assert.Throws<Exception>(() => translator.TranslateToEndpoint("msmq:IsNeedTransaction=true"));
            // A different scheme returns null instead of throwing.
            Assert.Null(translator.TranslateToEndpoint("tcp:Address=x"));
        }
    }
}
