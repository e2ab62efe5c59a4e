/*
 * Contract for named configuration items, which BaseConfigurationCollection looks up by Name.
 */
namespace WorkStation.Frameworks.Configuration.Elements
{    
    public interface IConfiguration
    {
        string Name { get; set; } 
    }
}
