using System;
using System.Collections.Generic;

namespace WorkStation.Frameworks.Bus
{
    /// <summary>
    /// 表示一个失败的消息
    /// </summary>
    [Serializable]
    public class ErrorMessage
    {
        /// <summary>
        /// Extends starts as an empty list so callers can add entries without a null check.
        /// </summary>
        public ErrorMessage()
        {
            Extends=new List<ErrorExtend>();
        }
        /// <summary>
        /// 消息对象
        /// </summary>
        public object Message { get; set; }
        /// <summary>
        /// 处理（Handle）名称
        /// </summary>
        public string HandleName { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error { get; set; }
        /// <summary>
        /// 是否需要重试
        /// </summary>
        public bool IsRetry { get; set; }

        /// <summary>
        /// Extra name/value details describing the failure.
        /// </summary>
        public List<ErrorExtend> Extends { get; set; }
    }

    [Serializable]
    public class ErrorExtend
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }

    }
}
