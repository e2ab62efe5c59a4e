/*
 * A predicate specification that holds an expression tree. IsSatisfiedBy compiles the current
 * Expression and runs it on a candidate, and the setter can replace the tree at any time.
 */
using System;
using System.Linq.Expressions;
using WorkStation.Frameworks.Core.Data.Linq;

namespace WorkStation.Frameworks.Core.Data
{
    public class Specification<T> : ISpecification<T>
    {
        Expression<Func<T, bool>> _isSatisfiedBy;

        public Specification(Expression<Func<T, bool>> isSatisfiedBy)
        {
            this._isSatisfiedBy = isSatisfiedBy;
        }

        public bool IsSatisfiedBy(T candidate)
        {
            // The tree is compiled on every call with no caching, so repeated checks pay for
            // compilation each time. A tree set through Expression takes effect on the next call.
            var func = Expression.Compile();
            return func.Invoke(candidate);
        }

        /// <summary>
        /// 获取规约的表达式
        /// </summary>
        public Expression<Func<T, bool>> Expression
        {
            get { return this._isSatisfiedBy; }
            set { this._isSatisfiedBy = value; }
        }
    }
}
