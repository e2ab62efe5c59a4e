/*
 * Exception subclass that carries only a message and adds no data.
 */
using System;

namespace WorkStation.Frameworks.Core
{
    public class BusinessException : Exception
    {
        public BusinessException(string msg):base(msg)
        { }
    }
}
