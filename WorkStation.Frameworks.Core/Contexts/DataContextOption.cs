namespace WorkStation.Frameworks.Core.Contexts
{
    /// <summary>
    /// 创建数据访问上下文所提供的选项。
    /// </summary>
    public enum DataContextOption
    {
        /// <summary>
        /// 默认为在外部的上下文中进行事务控制
        /// </summary>
        Required,

        /// <summary>
        /// 创建一个新的事务，在当前的事务范围之外使用独立上下文来执行。
        /// </summary>
        RequiresNew,

        /// <summary>
        /// 当前事务之外执行，即当前操作是独立上下文操作，不会与其他上下文进入到同一事务里。
        /// </summary>
        Suppress
    };
}
