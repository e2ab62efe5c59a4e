/*
 * Wraps a delegate in MethodPipeline. When the delegate throws, the Error callback supplies a
 * fallback result, and Final still runs and sees the exception through InnerException. When the
 * call succeeds, its own result stays and the Error callback does not replace it.
 */
using System;
using WorkStation.Frameworks.Core;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    public class MethodPipelineTests
    {
        [Fact]
        public void ThrowingCallFallsBackToErrorResultAndFinalSeesException()
        {
            Exception seen = null;
            var result = MethodPipeline<string>.Wrap(() => { throw new InvalidOperationException("boom"); })
                .Error((args, res) => res.Result = "fallback")
                .Final((args, res) => seen = res.InnerException)
                .Execute();

            Assert.Equal("fallback", result.Result);
            Assert.IsType<InvalidOperationException>(seen);
            Assert.Equal("ok", MethodPipeline<string>.Wrap(() => "ok").Error((a, r) => r.Result = "no").Execute().Result);
        }
    }
}
