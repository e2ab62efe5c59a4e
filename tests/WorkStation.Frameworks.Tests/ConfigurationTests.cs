/*
 * Tests ConfigurationManager against a configuration file that the app config names. The tests
 * cover lookup by type and by name, caching of the loaded object, reloading after the file changes
 * on disk, saving back to the file, registering a configuration with a factory at run time, and
 * creating instances from type names. ReadAfterChange subscribes to ConfigurationChanged only for
 * the duration of one write, so each wait sees the change that write caused.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using WorkStation.Frameworks.Configuration;
using WorkStation.Frameworks.Configuration.Elements;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    public class CoreTestConfig : BaseValueConfiguration
    {
    }

    public class ConfigurationTests
    {
        /// <summary>
        /// Without a name, configurations are keyed by the type's full name; the cached lookup
        /// below uses this key explicitly.
        /// </summary>
        private static readonly string Key = typeof(CoreTestConfig).FullName;

        // Runs write, waits (bounded) for ConfigurationChanged on our key, then reads the file again.
        private static CoreTestConfig ReadAfterChange(Action write)
        {
            // The bounded wait makes a missing notification fail the test instead of hanging it.
            var changed = new ManualResetEventSlim();
            // Changes to other configurations are ignored, so only this key sets the event.
            ConfigurationChangedHandle handle = name => { if (name == Key) changed.Set(); };
            ConfigurationManager.ConfigurationChanged += handle;
            try
            {
                write();
                Assert.True(changed.Wait(TimeSpan.FromSeconds(10)), "no ConfigurationChanged");
                Thread.Sleep(500); // let the burst of change events for one write settle
                return ConfigurationManager.GetConfiguration<CoreTestConfig>();
            }
            finally
            {
                // Unsubscribing in finally leaves no handler on the static event for later tests,
                // even when the wait fails.
                ConfigurationManager.ConfigurationChanged -= handle;
            }
        }

        [Fact]
        public void FileFromAppConfigLoadsCachesReloadsOnChangeAndSaves()
        {
            // The file sits in the test output folder, and its original text is restored in
            // finally so every run starts from "one".
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CoreTestConfig.xml");
            string original = File.ReadAllText(path);
            try
            {
                Assert.True(ConfigurationManager.IsExists<CoreTestConfig>());
                // An unknown name is reported as absent rather than thrown.
                Assert.False(ConfigurationManager.IsExists<CoreTestConfig>("core.none"));

                var config = ConfigurationManager.GetConfiguration<CoreTestConfig>();
                Assert.Equal("core", config.Name);
                Assert.Equal("one", config.Value);
                // Asking again by the explicit key returns the same instance, so loaded
                // configurations are cached.
                Assert.Same(config, ConfigurationManager.GetConfiguration<CoreTestConfig>(Key));
                // Saving an object that was never loaded must throw.
                Assert.Throws<Exception>(() => ConfigurationManager.SaveConfigurationToFile(new CoreTestConfig()));
                // Unlike IsExists, GetConfiguration throws for an unknown name.
                Assert.Throws<Exception>(() => ConfigurationManager.GetConfiguration<CoreTestConfig>("core.none"));

                // Under Mono one File.WriteAllText (truncate, then write) runs the handler twice at once;
                // every later rewrite must still be seen.
                for (int i = 0; i < 5; i++)
                {
                    // Each pass writes a different value, v0 to v4, so a stale read left from an
                    // earlier pass fails the comparison.
                    string value = "v" + i;
                    // The quoted "one" in the file text is replaced, which changes the configured
                    // Value.
                    Assert.Equal(value, ReadAfterChange(() => File.WriteAllText(path, original.Replace("\"one\"", "\"" + value + "\""))).Value);
                }

                config = ConfigurationManager.GetConfiguration<CoreTestConfig>();
                config.Value = "two";
                // Saving through the manager is also a file change, so the watcher reloads the
                // configuration.
                var reloaded = ReadAfterChange(() => ConfigurationManager.SaveConfigurationToFile(config));
                // The reload builds a new object instead of updating the one that was saved.
                Assert.NotSame(config, reloaded);
                Assert.Equal("two", reloaded.Value);
            }
            finally
            {
                // Runs even when an assertion fails, because later runs read this file.
                File.WriteAllText(path, original);
            }
        }

        [Fact]
        public void SetConfigurationAtRunTimeUsesTheFactory()
        {
            // The factory does not read the file; only its folder must exist for the watcher.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "core-factory.xml");
            // The factory receives the name and the path and builds the object itself.
            ConfigurationManager.SetConfiguration("core.factory", path, (name, file) => new CoreTestConfig { Name = name, Value = file });

            // Looking up the registered name returns the factory's object, with Name and Value
            // taken from the factory's arguments.
            var config = ConfigurationManager.GetConfiguration<CoreTestConfig>("core.factory");
            Assert.Equal("core.factory", config.Name);
            Assert.Equal(path, config.Value);
        }

        [Fact]
        public void CreateInstanceFromTypeAndAssemblyOrTypeAlone()
        {
            // A type name with an assembly name resolves a type in this test assembly, while a
            // type name alone works for a framework type.
            Assert.IsType<CoreProbe>(BaseInstanceConfiguration.CreateInstance("WorkStation.Frameworks.Tests.CoreProbe, WorkStation.Frameworks.Tests"));
            Assert.IsType<StringBuilder>(BaseInstanceConfiguration.CreateInstance("System.Text.StringBuilder"));
        }
    }
}
