/*
 * Adds no members to ExceptionMessageHandleResult; it differs only by its type, which callers can
 * test for.
 */
using System;

using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Handles;

namespace WorkStation.Frameworks.Bus
{
    public class RetryMessageHandleResult : ExceptionMessageHandleResult
    {
        public RetryMessageHandleResult(
            Exception e,
            object msg,
            IHandle handle)
            : base(e, msg, handle)
        {

        }
    }
}
