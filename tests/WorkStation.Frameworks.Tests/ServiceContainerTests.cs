/*
 * Tests the service locator built from the configured container files: a named lookup and the list
 * of all IConfiguration registrations both see registrations from each file, and a configuration
 * with no container items throws Exception.
 */
using System;
using System.Linq;
using CommonServiceLocator;
using WorkStation.Frameworks.Configuration;
using WorkStation.Frameworks.Configuration.Elements;
using WorkStation.Frameworks.ServiceContainer;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    public class ServiceContainerTests
    {
        [Fact]
        public void LocatorResolvesRegistrationsFromEveryContainerFile()
        {
            ConfigurationManager.GetConfiguration<ServiceContainerConfiguration>().InitServiceLocator();

            var second = ServiceLocator.Current.GetInstance<IConfiguration>("second") as BaseValueConfiguration;
            Assert.Equal("from More.config", second.Value);
            // Values are sorted because the order of registrations across files is not fixed.
            var all = ServiceLocator.Current.GetAllInstances<IConfiguration>().Cast<BaseValueConfiguration>().Select(v => v.Value).OrderBy(v => v);
            Assert.Equal(new[] { "from Host.config", "from More.config" }, all);
        }

        [Fact]
        public void ConfigurationWithoutContainersIsRefused()
        {
            var host = ConfigurationManager.GetConfiguration<ServiceContainerConfiguration>();
            // Copies the provider type from the host configuration so that the empty item list is
            // the only difference.
            var empty = new ServiceContainerConfiguration { ContainerProviderType = host.ContainerProviderType, ItemConfigs = new ServiceContainerItemConfigurationCollection() };

            Assert.Throws<Exception>(() => empty.InitServiceLocator());
        }
    }
}
