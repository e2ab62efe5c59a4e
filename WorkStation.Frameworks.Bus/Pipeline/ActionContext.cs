/*
 * Carries a pipeline step's input, a continue flag and a free-form tag dictionary.
 */
using System.Collections.Generic;

namespace WorkStation.Frameworks.Bus.Pipeline
{
    public class ActionContext
    {
        /// <summary>
        /// 当前输入
        /// </summary>
        public object Input { get; set; }

        /// <summary>
        /// 是否继续
        /// </summary>
        public bool IsContinue { get; set; }

        /// <summary>
        /// 存储
        /// </summary>
        public Dictionary<string, object> Tag { get; set; }

        public ActionContext()
        {
            // New contexts continue by default; Tag is left null until a caller assigns it.
            IsContinue = true;
        }
    }
}
