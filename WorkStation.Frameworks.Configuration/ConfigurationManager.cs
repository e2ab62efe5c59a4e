/*
 * Loads XML-backed configuration objects by name and keeps them cached until their file changes.
 * The static constructor reads the workstation.frameworks.configuration section and registers each
 * listed source through SetConfiguration, which records the path and optional factory in _FACTORY
 * and starts a file watcher. GetConfiguration builds an object on first request, either with the
 * factory or by XML deserialization, and caches it in _CONFIGS. When a watched file is written,
 * Watcher_Changed drops the cached object and raises ConfigurationChanged, so the next request
 * reads the file again. SaveConfigurationToFile writes a cached object back to its registered
 * path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using WorkStation.Frameworks.Core;
using WorkStation.Frameworks.Core.Util;

namespace WorkStation.Frameworks.Configuration
{
    public delegate void ConfigurationChangedHandle(string configName);

    public class ConfigurationManager
    {
        #region  域

        /// <summary>
        /// Holds the objects built so far, keyed by configuration name. GetConfiguration fills
        /// entries lazily, and they are removed when their file changes.
        /// </summary>
        protected static ConcurrentDictionary<string, object> _CONFIGS = new ConcurrentDictionary<string, object>();
        protected static ConfigurationSectionHandler _CONFIG_INFO = null;
        /// <summary>
        /// Holds the file path and an optional factory taking (name, path) for each name. A null
        /// factory means plain XML deserialization.
        /// </summary>
        protected static Dictionary<string, Tuple<string, Func<string, string, object>>> _FACTORY = new Dictionary<string, Tuple<string, Func<string, string, object>>>();
        /// <summary>
        /// Maps each watcher back to the configuration name it reports for.
        /// </summary>
        protected static ConcurrentDictionary<FileSystemWatcher, string> _FILE_WATCHERS = new ConcurrentDictionary<FileSystemWatcher, string>();
        protected static object _LOCK = new object();

        #endregion 域

        #region  事件

        public  static event ConfigurationChangedHandle ConfigurationChanged;

        #endregion  事件

        #region  构造函数

        static ConfigurationManager()
        {
            // If the section is absent this is null, and the loop below throws inside the type
            // initializer.
            _CONFIG_INFO = System.Configuration.ConfigurationManager.GetSection("workstation.frameworks.configuration") as ConfigurationSectionHandler;
            foreach (ConfigurationInfoElement item in _CONFIG_INFO.Configurations)
            {
                // Relative paths resolve against the application base directory, while
                // Path.Combine returns an absolute file path unchanged.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.ConfigurationFilePath);
                SetConfiguration(item.ConfigurationName, path);
            }
        }

        #endregion 构造函数

        #region  方法

        /// <summary>
        /// Raising events is turned off while the cached object is dropped and listeners run, so
        /// writes made by a handler do not re-enter this method. Calls for one watcher run one
        /// after the other, so one call's "off" cannot land after another's "on".
        /// </summary>
        private static void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            object config = null;
            FileSystemWatcher watcher = sender as FileSystemWatcher;
            lock (watcher)
            {
                watcher.EnableRaisingEvents = false;
                string configurationName = _FILE_WATCHERS[watcher];
                // Removing the cache entry makes the next GetConfiguration call read the file
                // again.
                _CONFIGS.TryRemove(configurationName, out config);
                if (ConfigurationChanged != null)
                {
                    ConfigurationChanged(configurationName);
                }
                watcher.EnableRaisingEvents = true;
            }
        }

        public static TConfiguration GetConfiguration<TConfiguration>()
                where TConfiguration : class
        {
            // The type's full name is the lookup key, so a class Sample.AppSettings needs a source
            // registered as Sample.AppSettings.
            string key = typeof(TConfiguration).FullName;
            return GetConfiguration<TConfiguration>(key);
        }

        public static TConfiguration GetConfiguration<TConfiguration>(string name)
            where TConfiguration : class
        {
            try
            {
                // A name that was never registered makes _FACTORY[v] throw, and that exception is
                // wrapped below. Under concurrent first access the value factory may run more than
                // once, but GetOrAdd stores only one result.
                return _CONFIGS.GetOrAdd(name,
                                        v => _FACTORY[v].Item2 == null ? CreateConfiguration<TConfiguration>(v, _FACTORY[v].Item1) : _FACTORY[v].Item2(v, _FACTORY[v].Item1) as TConfiguration) as TConfiguration;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("获取配置异常，配置类型【{0}】，KEY【{1}】，具体参见内部异常", typeof(TConfiguration).FullName, name), ex);
            }
        }

        public static TConfiguration CreateConfiguration<TConfiguration>(string name, string path)
               where TConfiguration : class
        {
            return XmlUtil.DeserializeSchemaObjectFromFile<TConfiguration>(path);
        }

        public static bool IsExists<TConfiguration>(string name)
               where TConfiguration : class
        {
            // Only the name is checked, and the type argument plays no part.
            return _FACTORY.ContainsKey(name);
        }

        public static bool IsExists<TConfiguration>()
                where TConfiguration : class
        {
            return _FACTORY.ContainsKey(typeof(TConfiguration).FullName);
        }

        public static void SetConfiguration(string name, string filePath, Func<string, string, object> factory = null)
        {
            if (!_CONFIGS.ContainsKey(name))
            {
                lock (_LOCK)
                {
                    if (!_CONFIGS.ContainsKey(name))
                    {
                        // Dictionary.Add throws ArgumentException if the name is already in
                        // _FACTORY.
                        _FACTORY.Add(name, new Tuple<string, Func<string, string, object>>(filePath, factory));
                        FileSystemWatcher watcher = new FileSystemWatcher(
                                                          Path.GetDirectoryName(filePath),
                                                          Path.GetFileName(filePath)
                                                          )
                        {
                            IncludeSubdirectories = false,
                            InternalBufferSize = 4,
                            NotifyFilter = NotifyFilters.LastWrite
                        };
                        watcher.Changed += new FileSystemEventHandler(Watcher_Changed);
                        watcher.EnableRaisingEvents = true;
                        _FILE_WATCHERS.TryAdd(watcher, name);
                    }
                }
            }
        }

        public static void SaveConfigurationToFile<TConfiguration>(TConfiguration config)
               where TConfiguration : class
        {
            // The name is found by searching the cache for an entry whose value Equals config, so
            // only objects handed out by GetConfiguration and still cached can match.
            string name = _CONFIGS.FirstOrDefault(v => v.Value.Equals(config)).Change(v => v.Key, null);

            // An object whose cache entry was dropped after a file change is no longer found here
            // and is rejected.
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("该对象不受管理器托管");
            }

            XmlUtil.SerializeSchemaObjectToFile(_FACTORY[name].Item1, config);
        }

        #endregion 方法
    }
}
