/*
 * Declares a two-way conversion between a setting string and an endpoint.
 */
namespace WorkStation.Frameworks.Bus
{
    public interface IEndpointAddressTranslator
    {
        IEndpoint TranslateToEndpoint(string setting);

        string TranslateToSetting(IEndpoint endpoint);
    }
}
