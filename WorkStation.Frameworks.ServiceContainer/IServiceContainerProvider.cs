/*
 * Contract for a container provider: Init receives the configuration, and GetServiceContainer
 * returns a CommonServiceLocator locator.
 */
using CommonServiceLocator;

namespace WorkStation.Frameworks.ServiceContainer
{
    public interface IServiceContainerProvider
    {
        ServiceContainerConfiguration Config { get; set; }

        void Init(ServiceContainerConfiguration config);

        IServiceLocator GetServiceContainer();
    }
}
