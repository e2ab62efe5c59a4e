/*
 * Maps one add entry of the configuration section: a required name that serves as the collection
 * key, and a required path to that configuration's file.
 */
using System.Configuration;
using System.Security;

namespace WorkStation.Frameworks.Configuration
{
	public class ConfigurationInfoElement : ConfigurationElement
	{
		[ConfigurationProperty("name", IsRequired = true, IsKey = true)]
		public string ConfigurationName
		{
			get { return base["name"] as string; }
			set { base["name"] = value; }
		}

		[ConfigurationProperty("filePath", IsRequired = true)]
		public string ConfigurationFilePath
		{
			get { return base["filePath"] as string; }
			set { base["filePath"] = value; }
		}
	}
}
