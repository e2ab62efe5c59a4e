/*
 * Converts names and integer values into members of an enum type. It also builds a list of each
 * member's name, integer value and Description text. The static cache exists separately for each
 * TEnum, so the list is built once per enum type, and later calls return that same list instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace WorkStation.Frameworks.Core.Util
{
    /// <summary>
    /// 针对enum类型的强制类型转换问题的解决方案
    /// </summary>
    /// <typeparam name="TEnum"></typeparam>
    public class EnumUtil<TEnum>
    {
        #region Field

        /// <summary>
        /// 枚举扩展对象的Cache
        /// </summary>
        protected static List<EnumEntity> _CACHE;

        #endregion Field
        #region Method

        
        /// <summary>
        /// 返回枚举名称为<i>name</i>的枚举对象
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static TEnum GetEnumByName(string name)
        {
            return (TEnum)Enum.Parse(typeof(TEnum), name);
        }

        /// <summary>
        /// 返回值为<i>value</i>的枚举对象
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TEnum GetEnumByValue(int value)
        {
            // A value that matches no member gives a null name, and Enum.Parse then throws.
            string name = Enum.GetName(typeof(TEnum), value);

            return GetEnumByName(name);
        }

        /// <summary>
        /// 返回枚举的扩展信息列表
        /// </summary>
        /// <returns></returns>
        public static List<EnumEntity> GetEnumInfo()
        {
            List<EnumEntity> results = new List<EnumEntity>();
            Type type = typeof(TEnum);

            // A filled cache is returned as it is, so all callers share the same list and can
            // change it.
            if (EnumUtil<TEnum>._CACHE != null) return EnumUtil<TEnum>._CACHE;

            FieldInfo[] fieldInfos = type.GetFields();

            //此处跳过第一个字段
            bool isBegin = true;
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                // Only the first field returned by GetFields is skipped; every field after it
                // becomes an entry.
                if (isBegin)
                {
                    isBegin = false;
                    continue;
                }

                EnumEntity enumEntity = new EnumEntity();
                enumEntity.EnumText = fieldInfo.Name;
                enumEntity.EnumValue = Convert.ToInt32(Enum.Parse(type, fieldInfo.Name));

                // The description attribute is found by its class name; EnumDesc stays null for a
                // member that has none.
                object obj = fieldInfo.GetCustomAttributes(false).FirstOrDefault(v => v.GetType().Name.Equals("DescriptionAttribute"));

                if (obj != null)
                {
                    enumEntity.EnumDesc = (obj as DescriptionAttribute).Description;
                }
                results.Add(enumEntity);
            }

            EnumUtil<TEnum>._CACHE = results;
            return results;
        }
        #endregion Method
    }

    [Serializable]
    public class EnumEntity
    {
        public string EnumText { get; set; }

        public int EnumValue { get; set; }

        public string EnumDesc { get; set; }
    }
}
