/*
 * Loads the test plug-ins once through PlugInManager and checks the filter, descriptors,
 * assemblies, configuration, setup handles, requests into a plug-in and reactions to changed
 * files. Each test that needs the plug-ins calls LoadPlugIns, which triggers the shared Lazy load
 * and makes the service container's locator current again. FilterOrder records each descriptor the
 * filter saw, in the order PlugInManager offered them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using CommonServiceLocator;
using WorkStation.Frameworks.Configuration;
using WorkStation.Frameworks.Configuration.Elements;
using WorkStation.Frameworks.PlugIn;
using WorkStation.Frameworks.PlugIn.Extensions;
using WorkStation.Frameworks.ServiceContainer;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    public class PlugInTests
    {
        /// <summary>
        /// Static because the Lazy runs once per process; it holds only the names from that single
        /// load.
        /// </summary>
        private static readonly List<string> FilterOrder = new List<string>();

        // Plug-ins load once per process (PlugInManager is static); the host's container, which
        // holds the setup handles, must be the current locator while they install.
        private static readonly Lazy<BasePlugIn> Loaded = new Lazy<BasePlugIn>(() =>
        {
            ConfigurationManager.GetConfiguration<ServiceContainerConfiguration>().InitServiceLocator();
            PlugInManager.LoadAllPlugIn(new InstallContext(), v =>
            {
                FilterOrder.Add(v.PlugInName);
                // Returning null drops FilteredPlugIn and returning the descriptor keeps it;
                // DisabledPlugIn passes the filter but is still left out of the collection
                // afterwards.
                return v.PlugInName == "FilteredPlugIn" ? null : v;
            });
            return PlugInManager.PlugInCollection["TestPlugIn"];
        });

        // Other tests may have set another locator since: point it at the host's container again.
        private static BasePlugIn LoadPlugIns()
        {
            var plugIn = Loaded.Value;
            ConfigurationManager.GetConfiguration<ServiceContainerConfiguration>().InitServiceLocator();
            return plugIn;
        }

        [Fact]
        public void LoadAllPlugInLoadsEnabledPlugInsInOrder()
        {
            var plugIn = LoadPlugIns();

            Assert.Equal(new[] { "TestPlugIn", "FilteredPlugIn", "DisabledPlugIn" }, FilterOrder);
            // Only TestPlugIn survives loading.
            Assert.Equal(new[] { "TestPlugIn" }, PlugInManager.PlugInCollection.Keys);
            Assert.Equal("TestPlugIn.SamplePlugIn", plugIn.GetType().FullName);
            // The copies of the host's libraries in its folder are not loaded again.
            Assert.Equal(new[] { plugIn.GetType().Assembly }, plugIn.Assemblies);
            Assert.Same(PlugInManager.PlugInDescriptorCollection["TestPlugIn"], plugIn.Descriptor);
            var connection = plugIn.Config.ConnectionStrings.ConnectionStrings["TestPlugInDb"];
            // The plug-in's own configuration exposes the same connection string as the host's
            // application configuration.
            Assert.Equal(connection.ConnectionString, System.Configuration.ConfigurationManager.ConnectionStrings["TestPlugInDb"].ConnectionString);
            // The plug-in is the only one declaring the ServiceContainer extension point.
            Assert.Same(plugIn, PlugInManager.GetPlugInByExtensionPoint("ServiceContainer").Single());
            // A descriptor without an Extensions element has none.
            Assert.Empty(PlugInManager.PlugInDescriptorCollection["DisabledPlugIn"].Extensions);
            // A dependency asked for under another version resolves to the loaded assembly of that name.
            var otherVersion = new AssemblyName(plugIn.GetType().Assembly.FullName) { Version = new Version(9, 9, 9, 9) };
            Assert.Same(plugIn.GetType().Assembly, Assembly.Load(otherVersion));
        }

        [Fact]
        public void SetupHandlesRegisterPlugInConfigurationAndContainer()
        {
            var plugIn = LoadPlugIns();

            // Both the global and the private setup handle make the plug-in's settings readable
            // under its name prefix.
            Assert.Equal("plug-in setting", ConfigurationManager.GetConfiguration<BaseValueConfiguration>("TestPlugIn.GlobalSettings").Value);
            Assert.Equal("plug-in setting", ConfigurationManager.GetConfiguration<BaseValueConfiguration>("TestPlugIn.PrivateSettings").Value);
            Assert.Same(plugIn.GetType().Assembly, ServiceLocator.Current.GetInstance<IPlugInDataRequestHandle>("reply").GetType().Assembly);
        }

        [Fact]
        public void PrivateHandleForAnotherPlugInDoesNothingAndEmptyExtensionIsRefused()
        {
            var context = new InstallContext();
            // Handles find plug-in files through the finder stored in the install context under
            // the IPlugInFinder type name.
            context.Args[typeof(IPlugInFinder).FullName] = PlugInManager.PlugInFinder;
            var plugIn = new BasePlugIn { Descriptor = new PlugInDescriptor { PlugInName = "TestPlugIn", BinPath = @"\TestPlugIn" } };
            plugIn.Descriptor.Extensions.Add(new PlugInExtension { ExtensionPoint = "Missing", CustomConfigXml = "<Config Name=\"Missing\" File=\"Missing.xml\" />" });
            plugIn.Descriptor.Extensions.Add(new PlugInExtension { ExtensionPoint = "Empty" });
            var handle = new PlugInCustomConfigurationSetupHandle { Key = "Missing", PlugInName = "OtherPlugIn" };

            // A handle aimed at another plug-in returns without touching the Missing extension;
            // once the name matches, the missing file makes it throw PlugInException.
            handle.Setup(plugIn, context);
            handle.PlugInName = "TestPlugIn";
            Assert.Throws<PlugInException>(() => handle.Setup(plugIn, context));
            // An extension with no CustomConfigXml is refused with PlugInException.
            Assert.Throws<PlugInException>(() => new GlobalPlugInCustomConfigurationSetupHandle { Key = "Empty" }.Setup(plugIn, context));
        }

        [Fact]
        public void ConnectToPlugInReachesTheHandleOfThatPlugIn()
        {
            var plugIn = LoadPlugIns();
            var request = new PlugInDataRequest { RequestType = "Echo" };
            request.Args["text"] = "hello";

            var response = plugIn.ConnectToPlugIn(request);

            Assert.False(response.HasException);
            Assert.Equal("TestPlugIn got hello", response.Result["reply"]);
            // An unknown RequestType comes back as a response with HasException set rather than as
            // a thrown exception.
            Assert.True(plugIn.ConnectToPlugIn(new PlugInDataRequest { RequestType = "Unknown" }).HasException);
        }

        // Rewrites a file in place without truncating it, so a watcher never reads it half
        // written; the replacement keeps the length.
        private static void Rewrite(string path, string from, string to)
        {
            var bytes = Encoding.UTF8.GetBytes(File.ReadAllText(path).Replace(from, to));
            // FileShare.ReadWrite lets a watcher keep its handle open while the write happens; a
            // shorter replacement would leave old bytes at the end and a longer one would grow the
            // file.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void ChangedDescriptorFileReplacesTheLoadedDescriptor()
        {
            var plugIn = LoadPlugIns();
            var path = Path.Combine(PlugInManager.PlugInFinder.PlugInFolder, "TestPlugIn", "PlugInConfig.xml");
            try
            {
                Rewrite(path, "<Title>Sample one</Title>", "<Title>Sample two</Title>");

                // The reload happens on the watcher's side, so the test spins for up to ten
                // seconds; the Same check shows the plug-in and the collection hold the one
                // replaced descriptor.
                Assert.True(SpinWait.SpinUntil(() => plugIn.Descriptor.Title == "Sample two", 10000));
                Assert.Same(plugIn.Descriptor, PlugInManager.PlugInDescriptorCollection["TestPlugIn"]);
            }
            finally
            {
                Rewrite(path, "<Title>Sample two</Title>", "<Title>Sample one</Title>");
            }
        }

        [Fact]
        public void ChangedOtherConfigurationIsNotTakenForADescriptor()
        {
            LoadPlugIns();
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlugInTests.Other.xml");
            File.WriteAllText(path, "<BaseValueConfiguration value=\"0\" />");
            // The name matches no plug-in, so the finder's change listener must ignore the change
            // instead of reading the file as a descriptor.
            ConfigurationManager.SetConfiguration("PlugInTests.Other", path);
            var heard = new ManualResetEventSlim();
            // Added after the plug-in finder's listener, so it runs only if that one did not throw.
            ConfigurationChangedHandle listener = name => { if (name == "PlugInTests.Other") heard.Set(); };
            ConfigurationManager.ConfigurationChanged += listener;
            try
            {
                Rewrite(path, "\"0\"", "\"1\"");

                // Fails after ten seconds if the change never reached this listener.
                Assert.True(heard.Wait(10000));
            }
            finally
            {
                ConfigurationManager.ConfigurationChanged -= listener;
            }
        }
    }
}
