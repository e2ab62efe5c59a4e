/*
 * Exercises the core runtime helpers against live runtime objects. An ASP.NET application is
 * hosted in its own domain, and ApplicationContext keeps a request count per session there. An
 * AppDomainLoader loads an assembly and runs delegates in a child domain. ApplicationContext and
 * DataContext are checked for how they flow or stay isolated across threads, scopes and domains.
 * The object factory and the runtime compiler build instances by type name or from source text. In
 * the ASP.NET test, AspNetHost crosses the domain boundary by reference, and a ref cookie string
 * carries the session from one request to the next.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using WorkStation.Frameworks.Core;
using WorkStation.Frameworks.Core.Contexts;
using WorkStation.Frameworks.Core.Reflection;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    /// <summary>
    /// Called through ExecuteMethod, so the answer shows which domain the implementing object ran
    /// in.
    /// </summary>
    public interface ICoreProbe
    {
        string Where();
    }

    public class CoreProbe : ICoreProbe
    {
        public string Where()
        {
            // FriendlyName is the name the domain was created with, so the child-domain test
            // expects "core-child" here.
            return AppDomain.CurrentDomain.FriendlyName;
        }
    }

    /// <summary>
    /// Counts the requests of one session in ApplicationContext.Current.
    /// </summary>
    public class ContextCountHandler : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// ASP.NET may keep one instance for many requests; the handler has no fields, so the count
        /// lives only in ApplicationContext.Current.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        /// <summary>
        /// Implementing IRequiresSessionState makes ASP.NET acquire session state for this handler,
        /// which the test relies on when it expects the count to follow the session cookie.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            var current = ApplicationContext.Current;
            // A missing key starts the count at 1, otherwise the stored int is raised by one, so
            // one session's requests write 1, 2, 3 and so on; the cast assumes only this handler
            // stores "count".
            current["count"] = current.ContainsKey("count") ? (int)current["count"] + 1 : 1;
            context.Response.Write("count=" + current["count"]);
        }
    }

    /// <summary>
    /// Lives in the ASP.NET application's domain and runs one request there, sending the session
    /// cookie back as a browser does.
    /// </summary>
    public class AspNetHost : MarshalByRefObject
    {
        /// <summary>
        /// Runs one request for count.axd inside the hosted domain and returns the response body.
        /// The cookie goes in as the Cookie header. If the response sets a cookie, its name=value
        /// part replaces the caller's value, so a null cookie on the first call becomes the new
        /// session id and later calls send it back.
        /// </summary>
        public string Get(ref string cookie)
        {
            var output = new StringWriter();
            var request = new CookieWorkerRequest(cookie, output);
            // The request may not be finished when ProcessRequest returns, so the output is read
            // only after EndOfRequest sets Done; the assert fails the test after ten seconds
            // without it.
            HttpRuntime.ProcessRequest(request);
            Assert.True(request.Done.WaitOne(10000));
            cookie = request.SetCookie ?? cookie;
            return output.ToString();
        }

        /// <summary>
        /// Overrides only the header hooks of SimpleWorkerRequest: it supplies the cookie on the
        /// way in and captures Set-Cookie on the way out.
        /// </summary>
        private class CookieWorkerRequest : SimpleWorkerRequest
        {
            private readonly string _cookie;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public string SetCookie;

            public CookieWorkerRequest(string cookie, TextWriter output) : base("count.axd", null, output)
            {
                _cookie = cookie;
            }

            public override string GetKnownRequestHeader(int index)
            {
                // Only the Cookie header is replaced; a null _cookie means the request carries no
                // session id.
                return index == HeaderCookie ? _cookie : base.GetKnownRequestHeader(index);
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                // Split(';')[0] drops the attributes, so "ASP.NET_SessionId=abc; path=/; HttpOnly"
                // is kept as "ASP.NET_SessionId=abc", the pair a browser sends back.
                if (index == HeaderSetCookie) SetCookie = value.Split(';')[0];
                base.SendKnownResponseHeader(index, value);
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                // Signalled after the base call so Get never reads the output of a request still
                // running.
                Done.Set();
            }
        }
    }

    public class CoreRuntimeTests
    {
        [Fact]
        public void HttpModuleKeepsOneApplicationContextPerSession()
        {
            // A small application folder: web.config registers the module and the handler.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AspNetApp");
            // The hosted domain loads assemblies from the application's bin folder, so every dll
            // next to the tests is copied there, overwriting copies left by earlier runs.
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(file, Path.Combine(dir, "bin", Path.GetFileName(file)), true);
            // InProc keeps sessions in the memory of the hosted domain, the one AspNetHost lives
            // in for all three calls.
            File.WriteAllText(Path.Combine(dir, "web.config"), @"<configuration><system.web>
  <sessionState mode=""InProc"" />
  <httpModules><add name=""context"" type=""WorkStation.Frameworks.Core.ApplicationContextHttpModule, WorkStation.Frameworks.Core"" /></httpModules>
  <httpHandlers><add verb=""*"" path=""count.axd"" type=""WorkStation.Frameworks.Tests.ContextCountHandler, WorkStation.Frameworks.Tests"" /></httpHandlers>
</system.web></configuration>");

            // CreateApplicationHost makes a new domain rooted at dir and returns a proxy to an
            // AspNetHost created inside it; the cast works because AspNetHost derives from
            // MarshalByRefObject.
            var host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", dir);
            string cookie = null, other = null;
            // The same cookie twice gives 1 then 2, since the module keeps one context per
            // session; a separate null cookie starts a new session whose count is back at 1.
            Assert.Equal("count=1", host.Get(ref cookie));
            Assert.Equal("count=2", host.Get(ref cookie));
            Assert.Equal("count=1", host.Get(ref other));
        }

        private static void Remember(MethodArgsEntity entity)
        {
            // SetData stores into whichever domain runs this method, so the value shows where
            // CallMethod executed it.
            AppDomain.CurrentDomain.SetData("core.called", entity.Args["x"]);
        }

        private static string AskWhere(ICoreProbe probe)
        {
            // ExecuteMethod supplies the probe; the test expects its answer to be the child
            // domain's name.
            return probe.Where();
        }

        [Fact]
        public void ChildDomainLoadsAssemblyRunsMethodsAndUnloads()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var loader = new AppDomainLoader("core-child", dir, dir);
            // A loader that has just been built is expected to be in the Run state.
            Assert.Equal(AppDomainLoader.AppDomainState.Run, loader.CurrentAppDomainState);

            string file = Path.Combine(dir, "WorkStation.Frameworks.Configuration.dll");
            // LoadAssembly returns the loaded assembly's full name, compared with the same library
            // already referenced by these tests.
            Assert.Equal(typeof(Configuration.ConfigurationManager).Assembly.FullName, loader.LoadAssembly(file));

            var entity = new MethodArgsEntity();
            entity.Args["x"] = "hello";
            loader.CallMethod(Remember, entity);
            // The value is present in the child domain and absent here, which proves Remember ran
            // in the child.
            Assert.Equal("hello", loader.CurrentAppDomain.GetData("core.called"));
            Assert.Null(AppDomain.CurrentDomain.GetData("core.called"));

            Assert.Equal("core-child", loader.ExecuteMethod<string, ICoreProbe>(AskWhere));

            loader.UnLoad();
            // After UnLoad the loader reports the Upload state.
            Assert.Equal(AppDomainLoader.AppDomainState.Upload, loader.CurrentAppDomainState);
        }

        [Fact]
        public void ApplicationContextPerCallContext()
        {
            var mine = ApplicationContext.Current;
            // Repeated reads in one call context return the same instance.
            Assert.Same(mine, ApplicationContext.Current);

            // The context flows to a thread started from here, but not when the flow is suppressed.
            ApplicationContext flowed = null, own = null;
            // The first thread is joined before the second is created, so each thread reads
            // ApplicationContext.Current on its own.
            var t = new Thread(() => flowed = ApplicationContext.Current);
            t.Start();
            t.Join();
            // Suppression matters only while Start runs, so the second thread gets no copy of the
            // execution context; disposing the scope on this thread before Join is required
            // because suppression must be undone on the thread that set it.
            using (ExecutionContext.SuppressFlow())
            {
                t = new Thread(() => own = ApplicationContext.Current);
                t.Start();
            }
            t.Join();
            Assert.Same(mine, flowed);
            // Without a flowed context, Current still returns an instance, but a different one
            // from this thread's.
            Assert.NotNull(own);
            Assert.NotSame(mine, own);

            // It flows with a call from this thread into another domain.
            var domain = AppDomain.CreateDomain("core-flow", null, AppDomain.CurrentDomain.SetupInformation);
            domain.DoCallBack(Flowed);
            Assert.Equal(true, domain.GetData("core.flowed"));
            AppDomain.Unload(domain);
        }

        private static void Flowed()
        {
            // Runs inside the other domain and records whether the logical call context arrived
            // holding an ApplicationContext under ContextKey.
            AppDomain.CurrentDomain.SetData("core.flowed", CallContext.GetData(ApplicationContext.ContextKey) is ApplicationContext);
        }

        [Fact]
        public void DataContextScopesShareRenewSuppressAndMirror()
        {
            var before = DataContext.Current;
            // RequiresNew starts a fresh context whatever is current; disposing the scope restores
            // the previous one, which the last assert compares with before.
            using (new DataContextScope(DataContextOption.RequiresNew))
            {
                var outer = DataContext.Current;
                outer.SetValue("k", 1);
                var made = outer.GetValueWithFactory("o", () => new object());
                // The factory runs only when the key is missing, so the second call returns the
                // first object rather than a new one.
                Assert.Same(made, outer.GetValueWithFactory("o", () => new object()));

                // The default option joins the current context instead of creating one.
                using (new DataContextScope())
                {
                    Assert.Same(outer, DataContext.Current);
                }
                using (new DataContextScope(DataContextOption.RequiresNew))
                {
                    Assert.NotSame(outer, DataContext.Current);
                    // A nested RequiresNew context does not see outer's "k", so GetValue falls
                    // back to the default -1.
                    Assert.Equal(-1, DataContext.Current.GetValue("k", -1));
                }
                using (new DataContextScope(DataContextOption.Suppress))
                {
                    // Suppress leaves no current context inside its scope.
                    Assert.Null(DataContext.Current);
                }
                Assert.Same(outer, DataContext.Current);

                var mirror = outer.DepedentClone();
                // Opening a scope with the mirror on this thread throws, while the new thread
                // below can open one with it.
                Assert.Throws<InvalidOperationException>(() => new DataContextScope(mirror));
                int seen = 0;
                var t = new Thread(() =>
                {
                    using (new DataContextScope(mirror))
                    {
                        seen = DataContext.Current.GetValue<int>("k");
                        DataContext.Current.SetValue("added", 2);
                    }
                });
                t.Start();
                t.Join();
                // The mirror reads outer's value 1 for "k", but a value set through it never
                // appears in outer.Items.
                Assert.Equal(1, seen);
                Assert.False(outer.Items.ContainsKey("added"));
            }
            Assert.Same(before, DataContext.Current);
        }

        [Fact]
        public void ObjectFactoryCreatesByNameWithArgumentsAndFromAssembly()
        {
            // CreateObject is called four ways: with a type name alone, with constructor
            // arguments, with an assembly name, and with a dll path.
            Assert.IsType<StringBuilder>(ClassLibraryObjectFactory.CreateObject<StringBuilder>("System.Text.StringBuilder"));
            Assert.Equal("abc", ClassLibraryObjectFactory.CreateObject<StringBuilder>("System.Text.StringBuilder", new object[] { "abc" }).ToString());
            string name = typeof(CoreProbe).FullName;
            Assert.IsType<CoreProbe>(ClassLibraryObjectFactory.CreateObject<ICoreProbe>(name, "WorkStation.Frameworks.Tests"));
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WorkStation.Frameworks.Tests.dll");
            Assert.Equal(name, ClassLibraryObjectFactory.CreateObject<object>(name, file).GetType().FullName);

            // CompileAssembly compiles the source against the listed references and returns the
            // assembly; the new type is reached through dynamic because these tests do not
            // reference it.
            var assembly = CompileHelper.CompileAssembly("public class CoreDyn { public int Twice(int v) { return v * 2; } }", new[] { "System.dll" });
            dynamic dyn = Activator.CreateInstance(assembly.GetType("CoreDyn"));
            Assert.Equal(42, (int)dyn.Twice(21));
            // A compile error is reported with the compiler's own message.
            var error = Assert.ThrowsAny<Exception>(() => CompileHelper.CompileAssembly("public class CoreBad { int Twice() { return \"x\"; } }", new[] { "System.dll" }));
            // Returning a string from an int method is compiler error CS0029, and the test expects
            // that code in the exception message.
            Assert.Contains("CS0029", error.Message);
        }
    }
}
