/*
 * Section read from workstation.frameworks.configuration. Its required sources element holds the
 * named file entries that the manager registers at start.
 */
using System.Configuration;
 

namespace WorkStation.Frameworks.Configuration
{
	public class ConfigurationSectionHandler	:ConfigurationSection
	{
		[ConfigurationProperty("sources",  IsRequired = true)]
		public ConfigurationInfoElementCollection Configurations
		{
			get { return base["sources"] as ConfigurationInfoElementCollection; }
			set { base["sources"] = value; }
		}
	}
}
