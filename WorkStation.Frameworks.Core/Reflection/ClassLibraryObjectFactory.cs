/*
 * Creates objects by type name through reflection, either by searching the assemblies already
 * loaded in the current AppDomain or by first loading a named assembly or DLL file. Every
 * CreateObject overload ends with an as conversion, so a type that is not found, or an instance
 * that is not a TObject, yields null rather than an exception.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web;

namespace WorkStation.Frameworks.Core.Reflection
{
    /// <summary>
    /// 基于反射原理
    /// 用于动态创建程序集内的任意类型对象
    /// </summary>
    public class ClassLibraryObjectFactory
    {
        /// <summary>
        /// 创建一个对象
        /// </summary>
        public static TObject CreateObject<TObject>() where TObject : class
        {
            Type type = typeof(TObject);
            // Uses the full name, so the lookup finds the type only in an assembly that is already
            // loaded.
            return CreateObject<TObject>(type.FullName);
        }

        /// <summary>
        /// 创建一个对象
        /// </summary>
        /// <param name="typeName">需要创建的类型名程</param>
        public static TObject CreateObject<TObject>(string typeName) where TObject : class
        {
            return GetAssemblyByType(typeName)?.CreateInstance(typeName) as TObject;
        }

        /// <summary>
        /// 创建一个对象
        /// </summary>
        /// <param name="typeName">需要创建的类型名程</param>
        /// <param name="parameters">构造函数的参数</param>
        public static TObject CreateObject<TObject>(string typeName, params object[] parameters) where TObject : class
        {
            // Type name matching ignores case, and the constructor is chosen to fit the given
            // parameters.
            return GetAssemblyByType(typeName)?.CreateInstance(typeName, true, BindingFlags.CreateInstance, null, parameters, null, null) as TObject;
        }


        public static TObject CreateObject<TObject>(string typeName, string assemblyName) where TObject : class
        {
            var assembly = GetAssembly(assemblyName);
            return assembly.CreateInstance(typeName) as TObject;
        }

        /// <summary>
        /// 根据类型名称获取程序集
        /// </summary>
        public static Assembly GetAssemblyByType(string typeName)
        {
            // Only assemblies already loaded are searched, and the first one that defines the type
            // wins; the result is null when none does.
            return AppDomain.CurrentDomain.GetAssemblies().Where(v => v.GetType(typeName) != null).FirstOrDefault();
        }
        /// <summary>
        /// 根据程序集获取程序集对象
        /// </summary>
        public static Assembly GetAssembly(string assemblyName)
        {
            Assembly assembly = null;
            // The suffix test ignores case, so "Foo.dll" and "FOO.DLL" both take the file route;
            // any other name is treated as an assembly name for Assembly.Load.
            if (assemblyName.ToUpper().EndsWith("DLL"))
            {
                try
                {
                    assembly = Assembly.LoadFile(assemblyName);
                }
                catch (Exception)
                {
                    // LoadFile needs an absolute path, so a relative file name that failed above
                    // is retried under the application's base directory.
                    assembly = Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + assemblyName);
                }
            }
            else
            {
                assembly = Assembly.Load(assemblyName);
            }
            return assembly;
        }

        public static Type GetType(string typeName, string assemblyName)
        {
            return GetAssembly(assemblyName).GetType(typeName);
        }
    }
}
