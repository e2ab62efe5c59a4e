/*
 * Backs the section's sources element. Each add child becomes a ConfigurationInfoElement keyed by
 * its name, and the two indexers return entries by that name or by position.
 */
using System.Configuration;

namespace WorkStation.Frameworks.Configuration
{
	public class ConfigurationInfoElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new ConfigurationInfoElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			return (element as ConfigurationInfoElement).ConfigurationName;
		}

		public new ConfigurationInfoElement this[string name]
		{
			// Returns null when no entry has that name.
			get	{ return BaseGet(name) as ConfigurationInfoElement;	}
		}

		public new ConfigurationInfoElement this[int index]
		{
			get { return BaseGet(index) as ConfigurationInfoElement; }
		}

		protected override string ElementName
		{
			get { return "add"; }
		}

		public override ConfigurationElementCollectionType CollectionType
		{
			get { return ConfigurationElementCollectionType.BasicMap; }
		}
	}
}
