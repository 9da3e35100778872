/*
 * Drives the login pages end to end through the AppTest harness: it finds entries and buttons by
 * name, fills and presses them, then awaits results in the main page, the alert list and the
 * captured output. Other tests call the login object directly against an unreachable host and
 * check that error codes resolve to localised strings.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Brarotec.Activities;
using Brarotec.AfUserData;
using Brarotec.API;
using Brarotec.Authentication.UI;

using I18NPortable;

using Xamarin.Forms;

using Xunit;

namespace Brarotec.Tests
{
    public class LoginTests : AppTest
    {
        [Fact]
        public async Task SmsLoginReachesTheMainPageAndSavesTheSession()
        {
            App vApp = Start();
            var vPage = Assert.IsType<LoginMobile>(vApp.MainPage);
            var vPhone = vPage.FindByName<Entry>("PhoneEntry");

            // An unknown number must give exactly one alert, carrying the PHONE_NOT_FOUND text.
            vPhone.Text = "+47 000";
            vPage.FindByName<Button>("SendCodeButton").SendClicked();
            await Until(() => AlertCount == 1);
            Assert.Equal(I18N.Current["PHONE_NOT_FOUND"], Alerts[0]);

            vPhone.Text = "+47 912 34 567";
            vPage.FindByName<Button>("SendCodeButton").SendClicked();
            // The SMS line shows the number without spaces, so the spaced input must be
            // normalised; the captured digits are typed in as the code.
            Regex vSms = new Regex(@"SMS to \+4791234567: (\d+)");
            await Until(() => vSms.IsMatch(Output));
            vPage.FindByName<Entry>("CodeEntry").Text = vSms.Match(Output).Groups[1].Value;
            vPage.FindByName<Button>("LogInButton").SendClicked();

            await Until(() => vApp.MainPage is WebViewActivity);
            Assert.Equal(ServerUrl, ((UrlWebViewSource)((WebViewActivity)vApp.MainPage).CustomWV.Source).Url);
            Assert.NotNull(Helper.LoadUserDataFromPreferences().GetCurrentHost().Cookies["session"]);
            // The only alert is still the earlier PHONE_NOT_FOUND one, so a successful login must
            // raise none.
            Assert.Single(Alerts);
        }

        [Fact]
        public async Task DebugLoginLoadsTheProjectsAndReachesTheMainPage()
        {
            App vApp = Start();
            vApp.MainPage.FindByName<Button>("DebugLoginButton").SendClicked();
            var vPage = Assert.IsType<LoginTabbedPage>(vApp.MainPage);
            var vHostUrl = vPage.FindByName<Entry>("HostUrlEntry");
            var vPicker = vPage.FindByName<Picker>("ProjectPicker");

            // The host field starts out filled with the server URL, and completing it triggers the
            // project load awaited below.
            Assert.Equal(ServerUrl, vHostUrl.Text);
            vHostUrl.SendCompleted();
            await Until(() => vPicker.Items.Count == 2);
            Assert.Equal(new[] { "Harbour renovation", "School extension" }, vPicker.Items);
            vPicker.SelectedIndex = 1;
            vPage.FindByName<Entry>("UserEntry").Text = "ola";
            vPage.FindByName<Entry>("PasswordEntry").Text = "wrong";
            vPage.FindByName<Button>("LogInButton").SendClicked();
            // A wrong password shows one alert and leaves the tabbed login page in place.
            await Until(() => AlertCount == 1);
            Assert.Same(vPage, vApp.MainPage);

            vPage.FindByName<Entry>("PasswordEntry").Text = "ola-pass";
            vPage.FindByName<Button>("LogInButton").SendClicked();

            await Until(() => vApp.MainPage is WebViewActivity);
            await Until(() => Output.Contains("[Web view] 200 Ola Nordmann"));
        }

        [Fact]
        public async Task LoginsPassOnANetworkError()
        {
            var vLogin = ((PageBase)Start().MainPage).GetActivityManager().GetAppframeLogin();
            // Port 1 on localhost is expected to refuse the connection.
            var vHost = new Host { HostUrl = "http://localhost:1", Login = "+4791234567" };

            // Both the mobile login and the user/password login must let the HttpRequestException
            // escape rather than handle it.
            await Assert.ThrowsAsync<HttpRequestException>(() => vLogin.LoginMobileAsync(vHost));
            await Assert.ThrowsAsync<HttpRequestException>(() => vLogin.LoginUnPw(vHost, "anna-pass"));
        }

        [Theory]
        [InlineData("NOT_REGISTERED", "NOT_REGISTERED")]
        [InlineData("PHONE_NOT_FOUND", "PHONE_NOT_FOUND")]
        [InlineData("PHONE_NOT_MATCHED", "PHONE_NOT_MATCHED")]
        [InlineData("Wrong code", "InvalidToken")]
        public void ErrorCodesGetTheirTexts(string pError, string pKey)
        {
            var vPage = (PageBase)Start().MainPage;

            // Each server error maps to a string key, and the free text "Wrong code" maps to
            // InvalidToken.
            Assert.Equal(vPage.ViewModel.Strings[pKey], vPage.GetActivityManager().GetErrorMsg(pError));
        }
    }
}
