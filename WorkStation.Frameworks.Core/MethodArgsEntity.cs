/*
 * Serializable bag of named arguments passed with a CallMethodHandle into the child domain; its
 * values must also be serializable or marshal-by-reference to cross.
 */
using System.Collections.Generic;

namespace WorkStation.Frameworks.Core
{
    [System.Serializable]
    public class MethodArgsEntity
    {
        private Dictionary<string, object> _args = new Dictionary<string, object>();
        
        public Dictionary<string, object> Args
        {
            get { return _args; }
            set { _args = value; }
        }
    }
}
