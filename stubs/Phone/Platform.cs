// Stand-in for the phone platform of Xamarin.Forms: starts the app, shows its pages, answers its
// alerts and loads the web view.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Brarotec.API;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Brarotec.Phone
{
    public static class Platform
    {
        /// <summary>
        /// Called after each change of the screen.
        /// </summary>
        public static Action<App> ScreenChanged { get; set; } = pApp => { };

        static bool gInitialized;

        public static App Start(NativeHelper pHelper, string pHostUrl)
        {
            if (!gInitialized)
            {
                Device.PlatformServices = new PlatformServices();
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                // A device waits for the user's tap. Here every alert resolves at once, as
                // accepted whenever it has an accept button and as cancelled otherwise.
                MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Platform), Page.AlertSignalName, (vPage, vAlert) =>
                {
                    Console.WriteLine($"[Alert] {vAlert.Title}: {vAlert.Message} [{vAlert.Accept ?? vAlert.Cancel}]");
                    vAlert.SetResult(vAlert.Accept != null);
                });
                gInitialized = true;
            }
            General.Init(pHelper);
            if (pHostUrl != null)
            {
                General.DefaultHostUrl = pHostUrl;
            }
            App vApp = new App();
            vApp.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Show(vApp);
                }
            };
            vApp.DescendantAdded += (s, e) =>
            {
                if (e.Element is CookieWebView vWebView)
                {
                    vWebView.PropertyChanged += (ws, we) =>
                    {
                        if (we.PropertyName == WebView.SourceProperty.PropertyName)
                        {
                            _ = LoadAsync(vWebView, pHelper);
                        }
                    };
                }
            };
            vApp.SendStart();
            Show(vApp);
            return vApp;
        }

        static void Show(App pApp)
        {
            Page vPage = pApp.MainPage;
            vPage.IsPlatformEnabled = true;
            foreach (Element vChild in ((IElementController)vPage).LogicalChildren)
            {
                if (vChild is Page vChildPage)
                {
                    vChildPage.IsPlatformEnabled = true;
                }
            }
            vPage.SendAppearing();
            if (vPage == pApp.MainPage)
            {
                ScreenChanged(pApp);
            }
        }

        /// <summary>
        /// A redirect to the login URL means the session has expired.
        /// </summary>
        static async Task LoadAsync(CookieWebView pWebView, NativeHelper pHelper)
        {
            string vUrl = ((UrlWebViewSource)pWebView.Source).Url;
            var vCookies = new CookieContainer();
            vCookies.Add(pHelper.WebViewCookies);
            // Redirects are not followed, unlike in a real web view, so the redirect's Location
            // header can be checked.
            using (var vClient = new HttpClient(new HttpClientHandler { CookieContainer = vCookies, AllowAutoRedirect = false }))
            {
                try
                {
                    HttpResponseMessage vResponse = await vClient.GetAsync(vUrl);
                    if (vResponse.Headers.Location != null && vResponse.Headers.Location.OriginalString.EndsWith(General.LoginPartURL))
                    {
                        await pWebView.PageBaseInstance.GetActivityManager().HandleExpiredCookiesAsync();
                        return;
                    }
                    string vHtml = await vResponse.Content.ReadAsStringAsync();
                    Console.WriteLine($"[Web view] {(int)vResponse.StatusCode} {Regex.Match(vHtml, "<title>(.*?)</title>").Groups[1].Value}");
                }
                catch (HttpRequestException vException)
                {
                    Console.WriteLine("[Web view] " + vException.Message);
                }
            }
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // An empty dictionary, so the system styles a device supplies are absent.
                return new ResourceDictionary();
            }
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action)
            {
                // Runs the action inline on the caller's thread. On a device, Xamarin.Forms queues
                // it for the main thread and returns first.
                action();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            /// <summary>
            /// Throws, whereas Xamarin.Forms repeats the callback on the interval while it returns
            /// true.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        }
    }
}
