/*
 * Builds a new Unity container on each call by applying the "unity" section of every configured
 * file in list order, then wraps it as a common service locator.
 */
using System;
using System.Configuration;
using System.IO;
using CommonServiceLocator;
using Microsoft.Practices.Unity;
using Unity;
using Microsoft.Practices.Unity.Configuration;

namespace WorkStation.Frameworks.ServiceContainer.Unity
{
    public class UnityContainerProvider : AbstractServiceContainerProvider
    {
        public override IServiceLocator GetServiceContainer()
        {
            var container = new UnityContainer();
            foreach (ServiceContainerItemConfiguration item in this.Config.ItemConfigs.Configs)
            {
                var configinfo = new ExeConfigurationFileMap();
                // A relative FilePath resolves against the application base directory; a rooted
                // path is used as is.
                configinfo.ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,item.FilePath);
                var config = ConfigurationManager.OpenMappedExeConfiguration(configinfo,ConfigurationUserLevel.None).GetSection("unity") as UnityConfigurationSection;
                config.Configure(container);
            }

            // Callers resolve services through this locator.
            return new UnityServiceLocator(container);
        }
    }
}
