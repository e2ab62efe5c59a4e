/*
 * Adds the bus to the pipeline context; DefaultSender writes its Input to endpoints.
 */
using WorkStation.Frameworks.Bus.Pipeline;

namespace WorkStation.Frameworks.Bus
{
    public class BusActionContext : ActionContext
    {
        /// <summary>
        /// 总线接口
        /// </summary>
        public IBus Bus { get; set; }
    }
}
