using Xunit;

// The library keeps its state in statics (ServiceLocator, ConfigurationManager, PlugInManager).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
