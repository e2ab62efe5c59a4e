/*
 * Payload classes for events raised inside the pipeline, each an IPipelineEvent carried as
 * ActionContext.Input. Modules are found by type full name, so these nested types are keyed as the
 * namespace followed by PipelineEvents+OnHandleExceptionEvent and so on.
 */
using System;
using System.Collections.Generic;

namespace WorkStation.Frameworks.Bus.Pipeline.Events
{
    public class PipelineEvents
    {
        public class OnHandleExceptionEvent : IPipelineEvent
        {
            public IEnumerable<ExceptionMessageHandleResult> Exception { get; set; }
        }

        public class OnHandleCompleteEvent : IPipelineEvent
        {
            public IEnumerable<MessageHandleResult> Result { get; set; }
        }

        public class InnerSendMessageEvent : IPipelineEvent
        {
            public IEndpoint Endpoint { get; set; }
            public Object Message { get; set; }
        }

        public class LogEvent : IPipelineEvent
        {
            public string Text { get;set; }
            public LogTypeEnum LogType { get; set; }

            public enum LogTypeEnum
            {
                Information,
                Error,
                Debug
            }
        }
    }
}
