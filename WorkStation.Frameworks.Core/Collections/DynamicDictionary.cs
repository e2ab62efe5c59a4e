/*
 * Backs dynamic member access with a dictionary: assigning obj.Name stores the value under "Name",
 * and reading obj.Name returns it.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace WorkStation.Frameworks.Core.Collections
{
    public class DynamicDictionary : DynamicObject
    {
        protected Dictionary<string, object> _table = new Dictionary<string, object>();
        protected DynamicDictionary() { }

        /// <summary>
        /// Returns object so that callers assign the result to dynamic; the constructor is
        /// protected, so this factory is the public way to create one.
        /// </summary>
        public static object CreateInstance()
        {
            return new DynamicDictionary();
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (_table.Keys.Contains(binder.Name))
            {
                result = _table[binder.Name];

                return true;
            }
            result = null;
            // Returning false makes the dynamic binder throw for a member that was never set,
            // instead of returning null.
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            _table[binder.Name] = value;

            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return _table.Keys;
        }
    }
}
