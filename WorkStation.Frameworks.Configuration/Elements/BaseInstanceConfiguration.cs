/*
 * Configuration item that names a type in its type attribute and creates an instance of it through
 * ClassLibraryObjectFactory.
 */
using System;
using System.Linq;
using WorkStation.Frameworks.Core;
using WorkStation.Frameworks.Core.Reflection;

namespace WorkStation.Frameworks.Configuration.Elements
{
    [Serializable]
    public abstract class BaseInstanceConfiguration : BaseConfiguration
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }

        public virtual object CreateInstance()
        {
            return CreateInstance(Type);
        }

        public virtual T CreateInstance<T>()
            where T : class
        {
            return CreateInstance(Type) as T;
        }

        public static object CreateInstance(string typeString)
        {
            var types = typeString.Split(',').ToList();

            // With exactly one comma, as in "Sample.Widget, Sample.Lib", both parts are trimmed
            // and passed on. Otherwise only the text before the first comma is used, untrimmed.
            if (types.Count == 2)
            {
                types = types.Select(v => v.Trim()).ToList();

                return ClassLibraryObjectFactory.CreateObject<object>(types[0], types[1]);
            }

            return ClassLibraryObjectFactory.CreateObject<object>(types[0]);
        }
    }
}
