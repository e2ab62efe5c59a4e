namespace WorkStation.Frameworks.Bus.Pipeline.Events
{
    /// <summary>
    /// Marks the messages a pipeline raises about its own work.
    /// </summary>
    public interface IPipelineEvent
    {
    }
}
