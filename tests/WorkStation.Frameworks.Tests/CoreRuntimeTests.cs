using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using WorkStation.Frameworks.Core;
using WorkStation.Frameworks.Core.Contexts;
using WorkStation.Frameworks.Core.Reflection;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    public interface ICoreProbe
    {
        string Where();
    }

    public class CoreProbe : ICoreProbe
    {
        public string Where()
        {
            return AppDomain.CurrentDomain.FriendlyName;
        }
    }

    public class CoreRuntimeTests
    {
        private static void Remember(MethodArgsEntity entity)
        {
            AppDomain.CurrentDomain.SetData("core.called", entity.Args["x"]);
        }

        private static string AskWhere(ICoreProbe probe)
        {
            return probe.Where();
        }

        [Fact]
        public void ChildDomainLoadsAssemblyRunsMethodsAndUnloads()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var loader = new AppDomainLoader("core-child", dir, dir);
            Assert.Equal(AppDomainLoader.AppDomainState.Run, loader.CurrentAppDomainState);

            string file = Path.Combine(dir, "WorkStation.Frameworks.Configuration.dll");
            Assert.Equal(typeof(Configuration.ConfigurationManager).Assembly.FullName, loader.LoadAssembly(file));

            var entity = new MethodArgsEntity();
            entity.Args["x"] = "hello";
            loader.CallMethod(Remember, entity);
            Assert.Equal("hello", loader.CurrentAppDomain.GetData("core.called"));
            Assert.Null(AppDomain.CurrentDomain.GetData("core.called"));

            Assert.Equal("core-child", loader.ExecuteMethod<string, ICoreProbe>(AskWhere));

            loader.UnLoad();
            Assert.Equal(AppDomainLoader.AppDomainState.Upload, loader.CurrentAppDomainState);
        }

        [Fact]
        public void ApplicationContextPerCallContextAndPerSession()
        {
            // Under Mono the first HttpRequest switches System.Configuration to web.config for the
            // whole domain, so the session part runs in a domain of its own.
            var domain = AppDomain.CreateDomain("core-session", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(OnePerSession);
                Assert.Equal(true, domain.GetData("core.session"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }

            var mine = ApplicationContext.Current;
            Assert.Same(mine, ApplicationContext.Current);

            // The context flows to a thread started from here, but not when the flow is suppressed.
            ApplicationContext flowed = null, own = null;
            var t = new Thread(() => flowed = ApplicationContext.Current);
            t.Start();
            t.Join();
            using (ExecutionContext.SuppressFlow())
            {
                t = new Thread(() => own = ApplicationContext.Current);
                t.Start();
            }
            t.Join();
            Assert.Same(mine, flowed);
            Assert.NotNull(own);
            Assert.NotSame(mine, own);

            // It flows with a call from this thread into another domain.
            domain = AppDomain.CreateDomain("core-flow", null, AppDomain.CurrentDomain.SetupInformation);
            domain.DoCallBack(Flowed);
            Assert.Equal(true, domain.GetData("core.flowed"));
            AppDomain.Unload(domain);
        }

        private static void Flowed()
        {
            AppDomain.CurrentDomain.SetData("core.flowed", CallContext.GetData(ApplicationContext.ContextKey) is ApplicationContext);
        }

        private static void OnePerSession()
        {
            var first = NewSessionContext();
            HttpContext.Current = first;
            var session = ApplicationContext.Current;
            Assert.Same(session, first.Session[ApplicationContext.ContextKey]);
            Assert.Same(session, ApplicationContext.Current);
            Assert.Null(CallContext.GetData(ApplicationContext.ContextKey));

            HttpContext.Current = NewSessionContext();
            Assert.NotSame(session, ApplicationContext.Current);
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData("core.session", true);
        }

        private static HttpContext NewSessionContext()
        {
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer(Guid.NewGuid().ToString(), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            return context;
        }

        [Fact]
        public void DataContextScopesShareRenewSuppressAndMirror()
        {
            var before = DataContext.Current;
            using (new DataContextScope(DataContextOption.RequiresNew))
            {
                var outer = DataContext.Current;
                outer.SetValue("k", 1);
                var made = outer.GetValueWithFactory("o", () => new object());
                Assert.Same(made, outer.GetValueWithFactory("o", () => new object()));

                using (new DataContextScope())
                {
                    Assert.Same(outer, DataContext.Current);
                }
                using (new DataContextScope(DataContextOption.RequiresNew))
                {
                    Assert.NotSame(outer, DataContext.Current);
                    Assert.Equal(-1, DataContext.Current.GetValue("k", -1));
                }
                using (new DataContextScope(DataContextOption.Suppress))
                {
                    Assert.Null(DataContext.Current);
                }
                Assert.Same(outer, DataContext.Current);

                var mirror = outer.DepedentClone();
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
                Assert.Equal(1, seen);
                Assert.False(outer.Items.ContainsKey("added"));
            }
            Assert.Same(before, DataContext.Current);
        }

        [Fact]
        public void ObjectFactoryCreatesByNameWithArgumentsAndFromAssembly()
        {
            Assert.IsType<StringBuilder>(ClassLibraryObjectFactory.CreateObject<StringBuilder>("System.Text.StringBuilder"));
            Assert.Equal("abc", ClassLibraryObjectFactory.CreateObject<StringBuilder>("System.Text.StringBuilder", new object[] { "abc" }).ToString());
            string name = typeof(CoreProbe).FullName;
            Assert.IsType<CoreProbe>(ClassLibraryObjectFactory.CreateObject<ICoreProbe>(name, "WorkStation.Frameworks.Tests"));
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WorkStation.Frameworks.Tests.dll");
            Assert.Equal(name, ClassLibraryObjectFactory.CreateObject<object>(name, file).GetType().FullName);

            var assembly = CompileHelper.CompileAssembly("public class CoreDyn { public int Twice(int v) { return v * 2; } }", new[] { "System.dll" });
            dynamic dyn = Activator.CreateInstance(assembly.GetType("CoreDyn"));
            Assert.Equal(42, (int)dyn.Twice(21));
        }
    }
}
