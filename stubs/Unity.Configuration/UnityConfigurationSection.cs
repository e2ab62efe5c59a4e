// Stand-in for Microsoft.Practices.Unity.Configuration.UnityConfigurationSection (package
// Unity.Configuration, not served here). It reads only what this project's container files use:
// <unity><container><register type="..." mapTo="..." name="..."><property name="..." value="..."/>
// and registers each into the real Unity container.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Unity;
using Unity.Injection;

namespace Microsoft.Practices.Unity.Configuration
{
    public class UnityConfigurationSection : ConfigurationSection
    {
        private XElement _xml;

        protected override void DeserializeSection(XmlReader reader)
        {
            _xml = XElement.Load(reader);
        }

        public void Configure(IUnityContainer container)
        {
            foreach (var register in _xml.Descendants("register"))
            {
                var from = Type.GetType(register.Attribute("type").Value, true);
                var mapTo = register.Attribute("mapTo");
                var to = mapTo == null ? from : Type.GetType(mapTo.Value, true);
                var name = register.Attribute("name");
                var members = register.Elements("property").Select(v => new InjectionProperty(
                    v.Attribute("name").Value,
                    TypeDescriptor.GetConverter(to.GetProperty(v.Attribute("name").Value).PropertyType).ConvertFromInvariantString(v.Attribute("value").Value)));
                container.RegisterType(from, to, name == null ? null : name.Value, null, members.ToArray<InjectionMember>());
            }
        }
    }
}
