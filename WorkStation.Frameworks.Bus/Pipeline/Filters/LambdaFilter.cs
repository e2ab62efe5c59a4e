/*
 * Filter that delegates matching to a caller-supplied predicate, and accepts every message while
 * Expression is null.
 */
using System;

namespace WorkStation.Frameworks.Bus.Pipeline.Filters
{
    public class LambdaFilter : IFilter
    {
        public Func<object, bool> Expression;

        #region IFilter 成员

        public bool IsMatched(object msg)
        {
            if (Expression == null)
            {
                return true;
            }

            return Expression(msg);
        }

        #endregion
    }
}
