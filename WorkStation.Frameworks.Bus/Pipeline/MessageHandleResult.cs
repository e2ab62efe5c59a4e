/*
 * Defines the results returned by handles and pipelines. Every result keeps the message it
 * concerns plus optional Text. An exception result adds the exception, the failing handle (null
 * when no handle was found, as in MessageBus.SendTo) and an empty Extends dictionary for extra
 * string data. A success result may carry text.
 */
using System;
using System.Collections.Generic;

using WorkStation.Frameworks.Bus.Pipeline.Handles;

namespace WorkStation.Frameworks.Bus.Pipeline
{
    public abstract class MessageHandleResult
    {
        public MessageHandleResult(object msg)
        {
            Message = msg;
        }

        public object Message { get; set; }

        public string Text { get; set; }
    }

    public class ExceptionMessageHandleResult : MessageHandleResult
    {
        public ExceptionMessageHandleResult(
            Exception e,
            object msg,
            IHandle handle)
            : base(msg)
        {
            Exception = e;
            Handle = handle;
            Extends = new Dictionary<string, string>();
        }

        public Exception Exception { get; set; }

        public IHandle Handle { get; set; }

        public Dictionary<string, string> Extends { get; set; }
    }

    public class SuccessMessageHandleResult : MessageHandleResult
    {
        public SuccessMessageHandleResult(object msg)
            : base(msg)
        {
        }

        public SuccessMessageHandleResult(object msg, string text)
            : base(msg)
        {
            Text = text;
        }
    }
}
