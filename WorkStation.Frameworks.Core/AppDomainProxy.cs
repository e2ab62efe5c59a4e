/*
 * Runs inside the child domain that AppDomainLoader creates: as a MarshalByRefObject it is reached
 * through a remoting proxy, so assembly loading, delegate invocation and interface lookup all
 * happen in that domain, not in the caller's.
 */
using System;
using System.Linq;

namespace WorkStation.Frameworks.Core
{
    public class AppDomainProxy : System.MarshalByRefObject
    {
        /// <summary>
        /// 加载程序集
        /// </summary>
        /// <param name="assemblyPath">程序集路径</param>
        /// <returns>返回程序集的FullName</returns>
        public string LoadAssembly(string assemblyPath)
        {
            // LoadFile needs an absolute path.
            var asm = System.Reflection.Assembly.LoadFile(assemblyPath);

            return asm.FullName;
        }

        /// <summary>
        /// 调用方法
        /// </summary>
        /// <param name="methodHandle">方法委托</param>
        /// <param name="entity">方法参数</param>
        public void CallMethod(CallMethodHandle methodHandle, MethodArgsEntity entity)
        {
            if (null != methodHandle)
            {
                methodHandle.Invoke(entity);
            }
        }

        public TResult ExecuteMethod<TResult, TInterface>(Func<TInterface, TResult> func) 
            where TInterface:class
        {
            // Takes, for each loaded assembly, its first type that implements TInterface, or null
            // if there is none; GetTypes throws ReflectionTypeLoadException when an assembly has
            // types that fail to load.
            var types = from v in AppDomain.CurrentDomain.GetAssemblies() 
                       select v.GetTypes().FirstOrDefault(i=>i.GetInterface(typeof(TInterface).FullName) == typeof(TInterface));
            
          // Uses the parameterless constructor of the first match; with no match, the null type
          // makes Activator.CreateInstance throw ArgumentNullException.
          return func(Activator.CreateInstance(types.FirstOrDefault(v => v != null)) as TInterface);
        }
        public delegate void CallMethodHandle(MethodArgsEntity entity);
    }
}
