/*
 * Hosts a singleton CalcService at a fixed HTTP address for the whole test class and calls it
 * through ServiceInvoker, ServiceProxyFactory and ServiceRealProxy, by a named endpoint, the
 * default endpoint or an explicit address. Because one service instance serves every call, a value
 * stored through one endpoint can be read back through another.
 */
using System;
using System.ServiceModel;
using WorkStation.Frameworks.Core.Wcf;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    [ServiceContract]
    public interface ICalcService
    {
        [OperationContract]
        int Add(int a, int b);

        [OperationContract]
        void Remember(string value);

        [OperationContract]
        string Recall();

        [OperationContract]
        void Fail(string reason);
    }

    /// <summary>
    /// ServiceHost built from an object instance needs InstanceContextMode.Single;
    /// IncludeExceptionDetailInFaults puts the exception message into the fault, which the fault
    /// tests check.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class CalcService : ICalcService
    {
        /// <summary>
        /// One value for all callers, since every call goes to the same instance.
        /// </summary>
        private string _value;

        public int Add(int a, int b) { return a + b; }

        public void Remember(string value) { _value = value; }

        public string Recall() { return _value; }

        public void Fail(string reason) { throw new InvalidOperationException(reason); }
    }

    /// <summary>
    /// Hosts CalcService at the address the App.config client endpoints use.
    /// Endpoints whose calls fault get their own names: on Mono, Abort() spoils the cached ChannelFactory.
    /// </summary>
    public class CalcHostFixture : IDisposable
    {
        private readonly ServiceHost _host;

        public CalcHostFixture()
        {
            _host = new ServiceHost(new CalcService());
            _host.AddServiceEndpoint(typeof(ICalcService), new BasicHttpBinding(), "http://127.0.0.1:18731/calc");
            _host.Open();
        }

        public void Dispose()
        {
            _host.Close();
        }
    }

    /// <summary>
    /// IClassFixture creates one host for all tests in this class and disposes it after they
    /// finish.
    /// </summary>
    public class WcfTests : IClassFixture<CalcHostFixture>
    {
        [Fact]
        public void InvokerCallsServiceByNamedAndDefaultEndpoint()
        {
            ServiceInvoker.Invoke<ICalcService>(c => c.Remember("named"), "CalcNamed");
            // The default endpoint reads the value stored through CalcNamed, showing both reach
            // the same single instance.
            Assert.Equal("named", ServiceInvoker.Invoke<ICalcService, string>(c => c.Recall()));
            ServiceInvoker.Invoke<ICalcService>(c => c.Remember("default"));
            Assert.Equal("default", ServiceInvoker.Invoke<ICalcService, string>(c => c.Recall(), "CalcNamed"));
        }

        [Fact]
        public void InvokerRethrowsServiceFault()
        {
            // ThrowsAny also accepts types derived from FaultException, such as the detailed fault
            // the service sends back.
            var ex = Assert.ThrowsAny<FaultException>(() => ServiceInvoker.Invoke<ICalcService>(c => c.Fail("bad input"), "CalcInvokerFault"));
            Assert.Contains("bad input", ex.Message);
        }

        [Fact]
        public void FactoryCreatesChannelFromConfigOrExplicitUri()
        {
            var channel = ServiceProxyFactory.CreateChannel<ICalcService>();
            Assert.Equal(5, channel.Add(2, 3));
            ((ICommunicationObject)channel).Close();

            // The configured address of CalcElsewhere leads nowhere; the explicit uri wins.
            channel = ServiceProxyFactory.CreateChannel<ICalcService>("CalcElsewhere", "http://127.0.0.1:18731/calc");
            Assert.Equal(9, channel.Add(4, 5));
            ((ICommunicationObject)channel).Close();
        }

        [Fact]
        public void RealProxyForwardsCallsAndServiceFaults()
        {
            var proxy = (ICalcService)new ServiceRealProxy<ICalcService>("CalcNamed").GetTransparentProxy();
            Assert.Equal(7, proxy.Add(3, 4));

            var faulting = (ICalcService)new ServiceRealProxy<ICalcService>("CalcProxyFault").GetTransparentProxy();
            var ex = Assert.ThrowsAny<FaultException>(() => faulting.Fail("proxy fault"));
            Assert.Contains("proxy fault", ex.Message);
        }
    }
}
