using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Brarotec.AfUserData;
using Brarotec.API;
using Brarotec.Phone;

using Plugin.Connectivity;

using Xamarin.Forms;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarotec.Tests
{
    /// <summary>
    /// Starts the app as the phone stand-in does, against the login server stand-in on 127.0.0.1.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// Built once, the first time ServerUrl is read. Port 0 lets the system choose a free port,
        /// and Urls holds the bound address once StartAsync has finished.
        /// </summary>
        static readonly Lazy<string> gServerUrl = new Lazy<string>(() =>
        {
            var vServer = LoginServer.LoginServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            vServer.StartAsync().Wait();
            return vServer.Urls.First();
        });
        /// <summary>
        /// Kept so Dispose can put it back after a test swaps CrossConnectivity.Current.
        /// </summary>
        static readonly IConnectivity gConnectivity = CrossConnectivity.Current;

        readonly TextWriter gConsole = Console.Out;
        readonly StringWriter gOutput = new StringWriter();
        protected readonly List<string> Alerts = new List<string>();
        /// <summary>
        /// A fresh temporary folder per test instance, so preferences saved by one test are not
        /// read by another.
        /// </summary>
        protected readonly NativeHelper Helper = new NativeHelper(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        protected App TheApp;

        protected static string ServerUrl => gServerUrl.Value;

        protected AppTest()
        {
            Console.SetOut(gOutput);
            General.UserDataInstance = null;
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName, (vPage, vAlert) =>
            {
                // The lock pairs with AlertCount, which reads the list while the app may still be
                // adding to it.
                lock (Alerts) Alerts.Add(vAlert.Message);
            });
        }

        protected string Output
        {
            get { lock (Console.Out) return gOutput.ToString(); }
        }

        protected App Start()
        {
            TheApp = Platform.Start(Helper, ServerUrl);
            return TheApp;
        }

        /// <summary>
        /// Saves the cookies of a password login, as the app does.
        /// </summary>
        protected async Task SaveSessionAsync()
        {
            General.Init(Helper);
            var vHost = new Host { HostName = "Test", HostUrl = ServerUrl, Login = "anna" };
            General.UserDataInstance = new UserData { Host = vHost };
            await new Authentication.AppframeLogin().LoginUnPw(vHost, "anna-pass");
            // Back to null, the state each test starts from.
            General.UserDataInstance = null;
        }

        /// <summary>
        /// Saves a session cookie that has not expired but that the server does not know.
        /// </summary>
        protected void SaveUnknownSession()
        {
            var vHost = new Host { HostUrl = ServerUrl };
            vHost.Cookies.Add(new Cookie("session", "unknown", "/", "127.0.0.1") { Expires = DateTime.Now.AddHours(1) });
            Helper.SaveUserDataToPreferences(new UserData { Host = vHost });
        }

        protected int AlertCount
        {
            get { lock (Alerts) return Alerts.Count; }
        }

        protected static async Task Until(Func<bool> pCondition)
        {
            // At most 100 checks, 100 ms apart, so about ten seconds. The final assert then fails
            // the test instead of letting it wait forever.
            for (int i = 0; i < 100 && !pCondition(); i++)
            {
                await Task.Delay(100);
            }
            Assert.True(pCondition());
        }

        public void Dispose()
        {
            Console.SetOut(gConsole);
            MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.AlertArguments>(this, Page.AlertSignalName);
            // Drops the subscriptions TheApp holds for the three app events so they do not outlive
            // this test.
            foreach (string vEvent in new[] { App.EVENT_LAUNCH_LOGIN_PAGE, App.EVENT_LAUNCH_DEBUG_LOGIN, App.EVENT_LAUNCH_MAIN_PAGE })
            {
                MessagingCenter.Unsubscribe<object>(TheApp, vEvent);
            }
            CrossConnectivity.Current = gConnectivity;
            General.UserDataInstance = null;
        }
    }
}
