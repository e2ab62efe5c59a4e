/*
 * Finds plug-ins on disk and builds plug-in objects from their loaded assemblies.
 * GetPlugInDescriptors looks inside each subfolder of the plug-in folder for a descriptor XML
 * file. It parses each file into a PlugInDescriptor and registers it with the framework's
 * configuration manager, together with a factory that can rebuild it from the file. It also hooks
 * ConfigurationChanged so that a changed descriptor replaces the cached one and is handed to an
 * already loaded plug-in. GetPlugIn is called later by the loader. It picks the plug-in class from
 * the assemblies, or falls back to BasePlugIn, and attaches the descriptor, assemblies and config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using CommonServiceLocator;
using System.Xml.Linq;
using WorkStation.Frameworks.Core;
using WorkStation.Frameworks.Configuration;

namespace WorkStation.Frameworks.PlugIn
{
    /// <summary>
    /// 默认插件查找实现
    /// </summary>
    public class DefaultPlugInFinder : IPlugInFinder
    {
        /// <summary>
        /// 插件文件夹
        /// </summary>
        public string PlugInFolder { get; set; }
        /// <summary>
        /// 插件描述文件名
        /// </summary>
        public string PlugInDescriptorFileName { get; set; }
        /// <summary>
        /// 插件相对路径
        /// </summary>
        public string PlugInRelativePath { get; set; }
        /// <summary>
        /// 初始化默认插件查找实现
        /// </summary>
        public DefaultPlugInFinder() : this(PlugInManager.PlugInPlatformType == PlugInManager.PlugInPlatformTypeEnum.Windows ? "PlugIns" : @"bin\PlugIns")
        {

        }
        /// <summary>
        /// 初始化默认插件查找实现
        /// </summary>
        /// <param name="plugInFolder">插件文件夹路径</param>
        public DefaultPlugInFinder(string plugInFolder)
        {
            // BaseDirectory need not end with a separator (a child AppDomain under Mono), so the
            // two are joined with Path.Combine; the folder argument must not start with a separator.
            this.PlugInFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plugInFolder);
            // The relative form is kept as given, while PlugInFolder holds the absolute path.
            this.PlugInRelativePath = plugInFolder;
            // The descriptor file name is matched case-insensitively in GetPlugInDescriptors.
            this.PlugInDescriptorFileName = "PlugInConfig.xml";
        }

        /// <summary>
        /// 查找所有插件的描述对象并返回描述对象集合
        /// </summary>
        /// <returns>所有插件的描述对象集合</returns>
        public IEnumerable<PlugInDescriptor> GetPlugInDescriptors()
        {
            var descriptors = new List<PlugInDescriptor>();
            var folder = new DirectoryInfo(this.PlugInFolder);

            // A missing folder is created, so the first run returns an empty list instead of
            // throwing.
            if (!folder.Exists) folder.Create();

            // Only subfolders are scanned, so a descriptor placed directly in the plug-in folder
            // is ignored. Each subfolder yields at most one plug-in.
            foreach (var directory in folder.GetDirectories())
            {
                // The search is recursive, and the first matching file in enumeration order wins
                // if a subfolder holds several.
                var file = directory.GetFiles("*", SearchOption.AllDirectories).
                    FirstOrDefault(v => v.Name.Equals(PlugInDescriptorFileName, StringComparison.InvariantCultureIgnoreCase));

                // Subfolders without a descriptor file are skipped silently.
                if (file == null) continue;

                // The same lambda parses the file now and is handed to the configuration manager
                // as the factory for later reloads. Its first parameter is not used.
                Func<string, string, object> createConfig = (configName, configPath) =>
                                                            {
                                                                // DTD processing is prohibited and the resolver is
                                                                // null, so the descriptor cannot pull in external
                                                                // entities or DTD files.
                                                                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
                                                                XElement xml;
                                                                using (var reader = XmlReader.Create(configPath, settings))
                                                                {
                                                                    // The root element must be PlugInDescriptor. Reading
                                                                    // happens inside the using block so the file handle
                                                                    // is released before the descriptor is built.
                                                                    xml = XDocument.Load(reader).Element("PlugInDescriptor");
                                                                }
                                                                // OrderIndex and Enabled go through Convert, which
                                                                // throws FormatException on text such as "abc" or
                                                                // "yes". CustomConfigXml joins the serialized child
                                                                // elements with no separator, so
                                                                // <CustomConfigXml><a/><b/></CustomConfigXml>
                                                                // becomes "<a /><b />".
                                                                var config = new PlugInDescriptor
                                                                             {
                                                                                 PlugInName = xml.Element("PlugInName").Change(v => v.Value),
                                                                                 Version = xml.Element("Version").Change(v => v.Value),
                                                                                 Author = xml.Element("Author").Change(v => v.Value),
                                                                                 BinPath = xml.Element("BinPath").Change(v => v.Value),
                                                                                 OrderIndex = xml.Element("OrderIndex").Change(v => Convert.ToInt32(v.Value)),
                                                                                 Enabled = xml.Element("Enabled").Change(v => Convert.ToBoolean(v.Value)),
                                                                                 Title = xml.Element("Title").Change(v => v.Value),
                                                                                 ConfigFileName = xml.Element("ConfigFileName").Change(v => v.Value),
                                                                                 Extensions = xml.Elements("Extensions").Elements("PlugInExtension").Select
                                                                                                    (e => new PlugInExtension
                                                                                                          {
                                                                                                              ExtensionPoint = e.Element("ExtensionPoint").Change(v => v.Value),
                                                                                                              Value = e.Element("Value").Change(v => v.Value),
                                                                                                              CustomConfigXml = e.Element("CustomConfigXml").Change(c => string.Join("", c.Elements().Select(i => i.ToString())))
                                                                                                          }).ToList()
                                                                             };

                                                                return config;
                                                            };

                // The factory returns object, so the result is cast back to a descriptor.
                var descriptor = createConfig("", file.FullName) as PlugInDescriptor;

                // The descriptor is registered under its PlugInName with the file path and the
                // factory, so the configuration manager can rebuild it from the file.
                WorkStation.Frameworks.Configuration.ConfigurationManager.SetConfiguration(descriptor.PlugInName, file.FullName, createConfig);

                descriptors.Add(descriptor);
            }

            WorkStation.Frameworks.Configuration.ConfigurationManager.ConfigurationChanged += (configName) => 
            {
                // On a change the cached descriptor is replaced, and a loaded plug-in gets the new
                // descriptor object; its assemblies and Config are not reloaded. Other
                // configuration files are not descriptors and are left alone.
                if (!PlugInManager.PlugInDescriptorCollection.ContainsKey(configName)) return;
                // The fresh descriptor comes from the configuration manager rather than from a new
                // parse here.
                PlugInManager.PlugInDescriptorCollection[configName] = WorkStation.Frameworks.Configuration.ConfigurationManager.GetConfiguration<PlugInDescriptor>(configName);

                BasePlugIn plugIn = null;

                // Only plug-ins that are already loaded are updated. A descriptor that has not
                // been loaded yet just replaces the cache entry.
                if (PlugInManager.PlugInCollection.TryGetValue(configName, out plugIn))
                {
                    plugIn.Descriptor = PlugInManager.PlugInDescriptorCollection[configName];
                }
            };

            return descriptors;
        }

        /// <summary>
        /// The assemblies are enumerated twice, once by the foreach and once by ToArray. A lazy
        /// sequence therefore runs its projection twice.
        /// </summary>
        public BasePlugIn GetPlugIn(PlugInDescriptor descriptor, IEnumerable<Assembly> assemblies)
        {
            BasePlugIn plugIn = null;

            foreach (var assembly in assemblies)
            {
                // Only types whose direct base is BasePlugIn count, so a class deriving from a
                // subclass is not found. SingleOrDefault throws InvalidOperationException when one
                // assembly holds two such types.
                var type = assembly.GetTypes().SingleOrDefault(v => v.BaseType == typeof(BasePlugIn));

                if (type != null)
                {
                    // When several assemblies contain a plug-in type, the last one enumerated
                    // wins.
                    plugIn = assembly.CreateInstance(type.FullName) as BasePlugIn;
                }
            }

            // Without any subclass, a plain BasePlugIn is used, so Install still merges connection
            // strings and runs the setup handles.
            if (plugIn == null)
            {
                plugIn = new BasePlugIn();
            }

            // Config is opened here for callers of GetPlugIn. BasePlugIn.Install opens the same
            // file again and replaces it.
            if (!string.IsNullOrEmpty(descriptor.ConfigFileName))
            {
                var fileMap = new ExeConfigurationFileMap();
                // The path is built the same way as in BasePlugIn.Install, so BinPath needs a
                // leading separator.
                fileMap.ExeConfigFilename = this.PlugInFolder + descriptor.BinPath + @"\" + descriptor.ConfigFileName;
                plugIn.Config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            }

            // Descriptor must be set before Install runs, because Install reads ConfigFileName and
            // PlugInName from it.
            plugIn.Descriptor = descriptor;
            plugIn.Assemblies = assemblies.ToArray();

            return plugIn;
        }
    }
}
