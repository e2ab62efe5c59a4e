/*
 * Declares a factory whose single method returns a component of type TComponent.
 */
namespace WorkStation.Frameworks.Bus.Configuration
{
    public interface IBusComponentCreator<TComponent>
    {
        TComponent CreateComponent();
    }
}
