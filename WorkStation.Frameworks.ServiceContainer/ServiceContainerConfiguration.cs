/*
 * XML-bound root configuration that names a provider type, creates and initialises it, then
 * installs its container as the global CommonServiceLocator.
 */
using System;
using System.Xml.Serialization;
using System.Linq;
using CommonServiceLocator;
using System.Reflection;

namespace WorkStation.Frameworks.ServiceContainer
{
    [XmlRoot(ElementName = "workstation.frameworks.containerConfiguration")]
    public class ServiceContainerConfiguration
    {
        [XmlElement(ElementName = "containers")]
        public ServiceContainerItemConfigurationCollection ItemConfigs { get; set; }

        [XmlAttribute(AttributeName = "containerProviderType")]
        public string ContainerProviderType { get; set; }

        public IServiceContainerProvider GetProvider()
        {
            // "My.Provider, My.Assembly" splits into two trimmed parts: the assembly is loaded and
            // the type created from it. A single part goes through Type.GetType, and any parts
            // after the second are ignored.
            string[] tempnameArray = ContainerProviderType.Split(',');
            var tempnameList = tempnameArray.Select(v => v.Trim()).ToList();
            var provider = tempnameList.Count == 1 ?
                Activator.CreateInstance(Type.GetType(tempnameList[0])) as IServiceContainerProvider :
                Assembly.Load(tempnameList[1]).CreateInstance(tempnameList[0]) as IServiceContainerProvider;
            // A non-provider type makes the as cast yield null, so this throws
            // NullReferenceException.
            provider.Init(this);
            return provider;
        }

        public void InitServiceLocator()
        {
            var provider = this.GetProvider();
            var adapter = provider.GetServiceContainer();
            // The container is built once, and the lambda returns that same adapter on every
            // ServiceLocator.Current read.
            var locatorProvider = new ServiceLocatorProvider(() => adapter);
            ServiceLocator.SetLocatorProvider(locatorProvider);
        }
    }
}
