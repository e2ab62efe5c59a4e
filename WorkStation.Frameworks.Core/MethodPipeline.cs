/*
 * Runs one delegate with fluent error and final steps around it, in the manner of try, catch and
 * finally. Wrap builds the pipeline, and Error and Final each store one callback, with a later
 * call replacing an earlier one. Execute runs the delegate and stores its value, or the exception
 * it caught, in a new result object. That object is passed to the callbacks together with Args.
 */
using System;

namespace WorkStation.Frameworks.Core
{
    /// <summary>
    /// Wraps one call: Execute runs it into the result, an exception goes into InnerException and
    /// runs the Error step, and the Final step runs after either.
    /// </summary>
    public class MethodPipeline<TResult>
    {
        protected Func<TResult> _method;
        protected Action<MethodArgsEntity, MethodPipelineResult<TResult>> _error;
        protected Action<MethodArgsEntity, MethodPipelineResult<TResult>> _final;

        /// <summary>
        /// Created empty in the constructor and passed to both callbacks, so values set on it
        /// before Execute reach them.
        /// </summary>
        public MethodArgsEntity Args { get; set; }

        /// <summary>
        /// Protected, so outside subclasses a pipeline is built through Wrap.
        /// </summary>
        protected MethodPipeline(Func<TResult> method)
        {
            _method = method;
            Args = new MethodArgsEntity();
        }

        public static MethodPipeline<TResult> Wrap(Func<TResult> method)
        {
            return new MethodPipeline<TResult>(method);
        }

        public MethodPipeline<TResult> Error(Action<MethodArgsEntity, MethodPipelineResult<TResult>> error)
        {
            _error = error;
            return this;
        }

        public MethodPipeline<TResult> Final(Action<MethodArgsEntity, MethodPipelineResult<TResult>> final)
        {
            _final = final;
            return this;
        }

        public MethodPipelineResult<TResult> Execute()
        {
            var result = new MethodPipelineResult<TResult>();
            try
            {
                // Result is assigned only when the delegate returns normally.
                result.Result = _method();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown: without an Error callback it is only recorded,
                // and Execute still returns.
                result.InnerException = ex;
                if (_error != null)
                    _error(Args, result);
            }
            // Final runs after both outcomes, but not when the Error callback itself throws,
            // because it is not inside a finally block.
            if (_final != null)
                _final(Args, result);
            return result;
        }
    }
}
