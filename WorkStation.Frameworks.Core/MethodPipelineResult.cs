using System;

namespace WorkStation.Frameworks.Core
{
    /// <summary>
    /// Typed form of the pipeline result, so no cast is needed.
    /// </summary>
    public class MethodPipelineResult<TResult>
    {
        /// <summary>
        /// 结果
        /// </summary>
        public TResult Result { get; set; }

        /// <summary>
        /// 异常
        /// </summary>
        public System.Exception InnerException { get; set; }
    }

    /// <summary>
    /// 管道结果
    /// </summary>
    public class MethodPipelineResult
    {
        /// <summary>
        /// 结果
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// 异常
        /// </summary>
        public System.Exception InnerException { get; set; }

        /// <summary>
        /// Gives null both when Result is null and when it is of another type. The class constraint
        /// is needed because the as cast requires a reference type.
        /// </summary>
        public T GetResult<T>() where T:class
        {
            return Result as T;
        }
    }
}
