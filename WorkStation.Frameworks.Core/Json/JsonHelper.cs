/*
 * Wraps JavaScriptSerializer to turn objects into JSON strings and back. Each call makes a new
 * serializer with default settings, so the default limits apply.
 */
using System.Web;
using System.Web.Script.Serialization;

namespace WorkStation.Frameworks.Core.Json
{
    public class JsonHelper
    {
        /// <summary>
        /// 类型转化为Json字符串
        /// </summary>
        public static string ToJson(object value)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(value);
            
        }

        /// <summary>
        /// Json字符串转化为类型
        /// </summary>
        public static T ToObject<T>(string jsonString)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Deserialize<T> throws on malformed JSON or on JSON that can't be mapped to T.
            return serializer.Deserialize<T>(jsonString);
        }
    }
}
