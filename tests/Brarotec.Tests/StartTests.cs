/*
 * Starts the app from different saved states and checks which page it opens and what that page
 * loads. With no saved data it opens the phone login, and a saved session opens the host in the
 * web view. An offline device gets a warning and nothing is loaded, and a session the server
 * rejects falls back to login. The back button and the English fallback for an unshipped language
 * are covered too.
 */
using System.Globalization;
using System.Threading.Tasks;

using Brarotec.Activities;
using Brarotec.API;
using Brarotec.Authentication.UI;

using Plugin.Connectivity;

using Xamarin.Forms;

using Xunit;

namespace Brarotec.Tests
{
    public class StartTests : AppTest
    {
        /// <summary>
        /// Connectivity stub that always reports no network; once assigned to
        /// CrossConnectivity.Current, the app sees the device as offline.
        /// </summary>
        class Offline : IConnectivity
        {
            public bool IsConnected => false;
        }

        [Fact]
        public void LaunchWithoutSavedDataShowsTheLoginPage()
        {
            App vApp = Start();

            Assert.IsType<LoginMobile>(vApp.MainPage);
            Assert.Equal(ServerUrl, General.UserDataInstance.GetCurrentUrl());
            // Startup writes a line to the captured output confirming crash report registration
            // with the configured app ID.
            Assert.Contains("Crash reports registered with " + General.AndroidHockeyAppID, Output);
        }

        [Fact]
        public async Task LaunchWithSavedSessionShowsTheHostInTheWebView()
        {
            await SaveSessionAsync();

            var vPage = Assert.IsType<WebViewActivity>(Start().MainPage);

            Assert.Equal(ServerUrl, ((UrlWebViewSource)vPage.CustomWV.Source).Url);
            // The saved session cookie is handed on to the web view's cookies.
            Assert.NotNull(Helper.WebViewCookies["session"]);
            await Until(() => Output.Contains("[Web view] 200 Anna Berg"));
        }

        [Fact]
        public async Task LaunchOfflineWarnsAndLoadsNothing()
        {
            SaveUnknownSession();
            CrossConnectivity.Current = new Offline();

            var vPage = Assert.IsType<WebViewActivity>(Start().MainPage);

            await Until(() => AlertCount == 1);
            Assert.Equal(vPage.ViewModel.Strings["NotInternetAccess"], Alerts[0]);
            // With no connection, the web view keeps a null source instead of loading the host.
            Assert.Null(vPage.CustomWV.Source);
        }

        [Fact]
        public async Task BackGoesBackInTheWebViewElseToTheLoginPage()
        {
            await SaveSessionAsync();
            App vApp = Start();
            var vPage = Assert.IsType<WebViewActivity>(vApp.MainPage);
            bool vWentBack = false;
            vPage.CustomWV.GoBackRequested += (s, e) => vWentBack = true;

            // While the web view can go back, the back button raises GoBackRequested and keeps the
            // page; once it can't, the app returns to the phone login.
            vPage.CustomWV.CCanGoBack = true;
            vApp.MainPage.SendBackButtonPressed();
            Assert.True(vWentBack);
            Assert.Same(vPage, vApp.MainPage);

            vPage.CustomWV.CCanGoBack = false;
            vApp.MainPage.SendBackButtonPressed();
            Assert.IsType<LoginMobile>(vApp.MainPage);
        }

        [Fact]
        public async Task ExpiredSessionShowsTheLoginPage()
        {
            SaveUnknownSession();
            App vApp = Start();
            // The web view opens first, and the app switches to login once the unknown session is
            // rejected.
            Assert.IsType<WebViewActivity>(vApp.MainPage);

            await Until(() => vApp.MainPage is LoginMobile);
        }

        [Fact]
        public void DeviceLanguageNotShippedGivesEnglish()
        {
            CultureInfo vCulture = CultureInfo.CurrentUICulture;
            // German is taken as not shipped, so the texts must come out in English; the finally
            // block restores the culture so later tests keep theirs.
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                Page vPage = Start().MainPage;
                Assert.Equal("Phone number", vPage.FindByName<Entry>("PhoneEntry").Placeholder);
                Assert.Equal("Send code", vPage.FindByName<Button>("SendCodeButton").Text);
            }
            finally
            {
                CultureInfo.CurrentUICulture = vCulture;
            }
        }
    }
}
