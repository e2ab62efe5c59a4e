/*
 * Declares a step that takes a bus, configures it, and returns a bus.
 */
namespace WorkStation.Frameworks.Bus.Configuration
{
    public interface IBusBuilder
    {
        IBus Configure(IBus bus);
    }
}
