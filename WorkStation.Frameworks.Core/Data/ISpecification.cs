using System;
using System.Linq.Expressions;

namespace WorkStation.Frameworks.Core.Data
{
    /// <summary>
    /// 代表的一个查询条件。
    /// </summary>
    public interface ISpecification<T>
    {
        /// <summary>
        /// 获取或设置该指令的查询条件。
        /// </summary>
        Expression<Func<T, bool>> Expression { get; set; }

        /// <summary>
        /// 判断当前对象是否满足查询条件。
        /// </summary>
        /// <param name="candidate">要判断的候选者。</param>
        /// <returns>如果是则返回true，否则返回false。</returns>
        bool IsSatisfiedBy(T candidate);
    }
}
