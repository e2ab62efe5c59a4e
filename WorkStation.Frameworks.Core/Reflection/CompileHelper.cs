/*
 * Compiles a C# source string against the given referenced assemblies and returns the compiled
 * assembly, or throws one exception listing every compiler message.
 */
using System;
using System.Linq;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Reflection;

namespace WorkStation.Frameworks.Core.Reflection
{
    /// <summary>
    /// 动态程序集编译帮助工具类
    /// </summary>
    public class CompileHelper
    {
        /// <summary>
        /// 编译源代码
        /// </summary>
        public static Assembly CompileAssembly(string sourceCode, string[] assemblyNames)
        {
            CSharpCodeProvider cs = new CSharpCodeProvider();
            CompilerParameters cp = new CompilerParameters(assemblyNames);
            CompilerResults cr = cs.CompileAssemblyFromSource(cp, sourceCode);
            if (cr.Errors.HasErrors)
            {
                // Errors holds warnings as well as errors, so once any error is found all entries
                // are joined, one per line, into the message.
                throw new Exception(string.Join(Environment.NewLine, cr.Errors.Cast<CompilerError>()));
            }
            return cr.CompiledAssembly;
        }
    }
}
