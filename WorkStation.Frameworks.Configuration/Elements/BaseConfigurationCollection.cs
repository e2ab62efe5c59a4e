/*
 * Base for XML-backed lists of named items, offering lookup by name and the list of all names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WorkStation.Frameworks.Configuration.Elements
{
    [Serializable]
    public abstract class BaseConfigurationCollection<TConfiguration>
       where TConfiguration : IConfiguration
    {
        protected List<TConfiguration> _list = new List<TConfiguration>();

        public TConfiguration this[string name]
        {
            get
            {
                // Compares names exactly and returns the default, which is null for classes, when
                // no item matches.
                return _list.FirstOrDefault(v => v.Name.Equals(name));
            }
        }

        [XmlIgnore]
        public List<string> Keys { get { return _list.Select(v => v.Name).ToList(); } }
    }
}
