/*
 * Reflection helpers. One lists a type together with its base classes; the other builds and
 * caches, per enum type, a map from member name to its integer value and description.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using WorkStation.Frameworks.Core.Extensions;

namespace WorkStation.Frameworks.Core.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// 获取一个类型的完整继承树
        /// </summary>
        public static List<Type> GetAllBaseType(this Type type)
        {
            // The type comes first, then its bases nearest first, with System.Object and
            // interfaces left out. For class B : A this returns [B, A].
            List<Type> ls = new List<Type>();
            ls.Add(type);
            if (type.BaseType != typeof(object) && type.BaseType != null)
            {
                ls.AddRange(GetAllBaseType(type.BaseType));
            }

            return ls;
        }

        /// <summary>
        /// Keyed by enum type and shared across all threads, so each type's map is normally built
        /// only once.
        /// </summary>
        static ConcurrentDictionary<Type, Dictionary<string, Tuple<int, string>>> _CACHE = new ConcurrentDictionary<Type, Dictionary<string, Tuple<int, string>>>();

        /// <summary>
        /// 获取枚举类型信息，只支持<see cref="DescriptionAttribute"/>，返回结果为枚举名称->Tuple(int,string)
        /// </summary>
        public static Dictionary<string, Tuple<int, string>> GetEnumInfo(this Type type)
        {
            // A non-enum type returns null, not an empty map.
            if (!type.IsEnum)
            {
                return null;
            }

            // Under contention GetOrAdd may run the factory more than once, but only one map is
            // stored and returned.
            return _CACHE.GetOrAdd(type, (t) =>
            {
                var names = Enum.GetNames(t);
                var values = Enum.GetValues(t);
                Dictionary<string, Tuple<int, string>> r = new Dictionary<string, Tuple<int, string>>();
                for (int i = 0; i < names.Length; i++)
                {
                    // Enum.GetNames and Enum.GetValues come back in the same value order, so index
                    // i pairs a name with its own value. Convert.ToInt32 throws OverflowException
                    // for long or ulong values outside the int range.
                    r.Add(names[i],
                        new Tuple<int, string>
                        (Convert.ToInt32(values.GetValue(i)),
                        t.GetField(names[i]).GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault().Change((v) => { return (v as DescriptionAttribute).Description; }, null))
                    );
                }

                return r;
            }
            );

        }
    }
}
