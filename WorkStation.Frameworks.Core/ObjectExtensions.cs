/*
 * Generic helpers on any object: a deep copy through binary serialization, JSON conversion through
 * JsonHelper, and two null-aware helpers that run an action or a mapping only on non-null values.
 */
using System;
using WorkStation.Frameworks.Core.Json;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WorkStation.Frameworks.Core
{
    /// <summary>
    /// Object的扩展方法类，主要用于对Object值的操作
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// 序列化对象为指定对象类型T
        /// </summary>
        /// <typeparam name="T">要序列化成的对象类型</typeparam>
        /// <param name="value">用于序列化的对象</param>
        /// <returns>返回序列化成的指定类型</returns>
        public static T Clone<T>(this object value)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    // BinaryFormatter copies the whole object graph, so every type reachable from
                    // value must be marked serializable or Serialize throws.
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(ms, value);
                    // The stream is rewound to its start, otherwise Deserialize would read from
                    // the end of the written data.
                    ms.Seek(0, SeekOrigin.Begin);
                    // The cast throws InvalidCastException if T is neither the copied object's
                    // type nor one of its base types or interfaces.
                    return (T)binaryFormatter.Deserialize(ms);
                }
                finally
                {
                    if (ms != null)
                    {
                        ms.Close();
                        ms.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// 把对象转成JSON
        /// </summary>
        /// <param name="value">对象</param>
        /// <returns>返回JSON字符串</returns>
        public static string ToJson(this object value)
        {
            return JsonHelper.ToJson(value);
        } 
		
        /// <summary>
        /// 持续执行方法
        /// </summary>
        public static T Continue<T>(this T value, Action<T> action)
        {
            // For a non-nullable value type this check is never true, so action always runs; for a
            // null reference the action is skipped and null is returned.
            if (value == null)
            {
                return value;
            }
            action(value);
            return value;
        }

        /// <summary>
        /// 改变值
        /// </summary>
        public static TOutput Change<TInput, TOutput>(this TInput value, Func<TInput, TOutput> func, Func<TOutput> nullHandle = null)
        {
            if (value == null)
            {
                // A null input returns nullHandle's result, or default(TOutput) when none is
                // given: a null string with s => s.Length gives 0.
                return nullHandle == null ? default(TOutput) : nullHandle();
            }
            return func(value);
        }
    }
}
