/*
 * Filter that accepts every message, whatever its type or value, including null.
 */
using System;

namespace WorkStation.Frameworks.Bus.Pipeline.Filters
{
    public class EmptyFilter : IFilter
    {
        #region IFilter 成员

        public bool IsMatched(Object msg)
        {
            return true;
        }

        #endregion
    }
}
