/*
 * Holds the provider configuration, which Init checks before storing; subclasses build the
 * container in GetServiceContainer.
 */
using CommonServiceLocator;
using System;

namespace WorkStation.Frameworks.ServiceContainer
{
    public abstract class AbstractServiceContainerProvider : IServiceContainerProvider
    {
        public abstract IServiceLocator GetServiceContainer();

        public ServiceContainerConfiguration Config { get; set; }

        public void Init(ServiceContainerConfiguration config)
        {
            // A null config or ItemConfigs throws NullReferenceException here; only an empty list
            // gets this exception.
            if (config.ItemConfigs.Configs.Count == 0)
            {
                throw new Exception("服务容器配置中没有任何配置");
            }

            Config = config;
        }
    }
}
