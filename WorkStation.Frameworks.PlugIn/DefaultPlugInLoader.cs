/*
 * Loads one plug-in in three overridable steps: choosing which DLLs under the plug-in's BinPath to
 * load, loading them into the current AppDomain, and installing the resulting plug-in. The steps
 * share the InstallContext. Its Args must already hold the finder under the full name of
 * IPlugInFinder and two Dictionary<string, Assembly> caches, under "AssemblyFullNameCache" and
 * "AssemblyNameCache". Each loaded assembly is added to both caches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using WorkStation.Frameworks.Core;

namespace WorkStation.Frameworks.PlugIn
{
    /// <summary>
    /// 默认插件载入实现
    /// </summary>
    public class DefaultPlugInLoader : IPlugInLoader
    {
        /// <summary>
        /// 载入描述对象对应的插件
        /// </summary>
        /// <param name="context">插件安装上下文</param>
        /// <param name="descriptor">插件描述对象</param>
        /// <returns>插件对象</returns>
        public virtual BasePlugIn LoadPlugIn(InstallContext context, PlugInDescriptor descriptor)
        {
            // Order matters: files are filtered before loading, and Install runs only after the
            // plug-in object and its assemblies exist.
            //获取插件使用的文件
            var files = PreparePlugInFiles(context, descriptor);

            //载入使用的文件集合
            var plugIn = LoadPlugInFiles(files, context, descriptor);

            //安装插件
            InstallCore(plugIn, context);

            //返回插件对象
            return plugIn;
        }

        /// <summary>
        /// 准备插件使用的文件集合
        /// </summary>
        /// <returns>插件使用的文件集合</returns>
        protected virtual FileInfo[] PreparePlugInFiles(InstallContext context, PlugInDescriptor descriptor)
        {
            var finder = context.Args[typeof(IPlugInFinder).FullName] as IPlugInFinder;
            // Every DLL under BinPath is considered, including subfolders. GetFiles throws
            // DirectoryNotFoundException if the folder does not exist.
            var files = new DirectoryInfo(finder.PlugInFolder + descriptor.BinPath).GetFiles("*.dll", SearchOption.AllDirectories);

            //避免重新载入主目录中的文件
            var mainShellFiles = default(FileInfo[]);

            // Web hosts keep their DLLs in a Bin subfolder, while other hosts keep them in the
            // base directory.
            if (PlugInManager.PlugInPlatformType == PlugInManager.PlugInPlatformTypeEnum.Web)
            {
                mainShellFiles = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bin")).GetFiles("*.dll", SearchOption.TopDirectoryOnly);
            }
            else
            {
                mainShellFiles = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).GetFiles("*.dll", SearchOption.TopDirectoryOnly);
            }

            // A DLL is skipped if an assembly with the same module name and file version is
            // already loaded, or if the host folder has a file with the same name and version. For
            // example, Common.dll 1.0 in both places is skipped, while plug-in Common.dll 2.0
            // against host 1.0 is loaded. Names are compared case-sensitively.
            return files.Where(file =>
                               AppDomain.CurrentDomain.GetAssemblies()
                                        .FirstOrDefault(v => v.ManifestModule.ScopeName.Equals(file.Name) 
                                                        && FileVersionInfo.GetVersionInfo(v.ManifestModule.FullyQualifiedName).FileVersion.Equals(FileVersionInfo.GetVersionInfo(file.FullName).FileVersion))
                                                            == null)
                        .Where(file => mainShellFiles.FirstOrDefault(mainFile => mainFile.Name.Equals(file.Name) && 
                                                                                 FileVersionInfo.GetVersionInfo(file.FullName).FileVersion.Equals(FileVersionInfo.GetVersionInfo(mainFile.FullName).FileVersion)) == null)
                        .ToArray();
        }
        /// <summary>
        /// 载入指定的文件集合
        /// </summary>
        /// <param name="files">文件集合</param>
        /// <returns>插件对象</returns>
        protected virtual BasePlugIn LoadPlugInFiles(FileInfo[] files, InstallContext context, PlugInDescriptor descriptor)
        {
            BasePlugIn plugIn = null;
            var plugInFinder = context.Args[typeof(IPlugInFinder).FullName] as IPlugInFinder;
            // If either cache is missing, `as` yields null and the load fails with
            // NullReferenceException once the files are enumerated.
            var assemblyFullNameCache = context.Args["AssemblyFullNameCache"] as Dictionary<string, Assembly>;
            var assemblyNameCache = context.Args["AssemblyNameCache"] as Dictionary<string, Assembly>;

            // The query is lazy, so nothing is loaded until the finder enumerates it inside the
            // try below. That way a load failure is also wrapped as a PlugInException.
            var assemblies = files.Select(file => 
                                          {
                                              var assembly = Assembly.LoadFile(file.FullName);

                                              // The first assembly seen for a given full name or
                                              // simple name stays in the cache. The ContainsKey
                                              // checks stop a repeated enumeration from throwing
                                              // on duplicate keys.
                                              if (!assemblyFullNameCache.ContainsKey(assembly.FullName)) assemblyFullNameCache.Add(assembly.FullName, assembly);

                                              if (!assemblyNameCache.ContainsKey(assembly.GetName().Name)) assemblyNameCache.Add(assembly.GetName().Name, assembly);

                                              return assembly;
                                          });

            //使用finder获取插件对象
            try
            {
                plugIn = plugInFinder.GetPlugIn(descriptor, assemblies);
            }
            catch (Exception ex)
            {
                throw new PlugInException("实例化插件对象时异常，具体参见内部异常", ex);
            }

            return plugIn;
        }

        /// <summary>
        /// 安装指定的插件对象
        /// </summary>
        /// <param name="plugIn">插件对象</param>
        protected virtual void InstallCore(BasePlugIn plugIn, InstallContext context)
        {
            // IInstall.Install already turns every failure into a PlugInException, so the real
            // cause may sit two InnerException levels down.
            try
            {
                ((IInstall)plugIn).Install(context);
            }
            catch (Exception ex)
            {
                throw new PlugInException("在调用插件Install方法时报错。", ex);
            }
        }   
    }
}
