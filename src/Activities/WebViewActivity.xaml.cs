/*
 * Shows the web view of the user's current URL when the current host has valid cookies, and
 * otherwise sends the user to the login page. On the first appearance, InitMainPage loads the
 * shared user data in General, or creates defaults, and then picks the current host. It then calls
 * InitWebView, which passes the host's cookies to the native helper before it sets the web view's
 * source. The back button moves back through the web view history, and at the start of that
 * history it posts a message to launch the login page.
 */
using Brarotec.AfUserData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Brarotec.API;

namespace Brarotec.Activities {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WebViewActivity : PageBase {

        public CookieWebView CustomWV { get; set; }

        private Host CurrentHost;
        /// <summary>
        /// Guards OnAppearing so the page is built only on its first appearance, not each time it
        /// comes back into view.
        /// </summary>
        private bool HaveInitialized;

		public WebViewActivity () {
			InitializeComponent ();
		}

		protected override void OnAppearing () {
            base.OnAppearing();
            if (!HaveInitialized) {
                InitMainPage ();
            }
            HaveInitialized = true;
        }

        private void InitWebView() {

            CustomWV = new CookieWebView(this);
            for (int i = 0; i < CustomLayout.Children.Count; i++) {
                CustomLayout.Children.Remove (CustomLayout.Children [i]);
			}
            
            CustomLayout.Spacing = 0;

            CustomLayout.Children.Add (CustomWV);

            CustomWV.VerticalOptions = LayoutOptions.FillAndExpand;

            // The cookies are handed over before Source is set below, so they are in place when
            // the first page load starts.
            General.GetNativeHelper().SetCookiesForWebView(CurrentHost.Cookies);

            // When offline, the web view stays in the layout but is never given a source.
            if (!CrossConnectivity.Current.IsConnected) {
                General.ShowErrorMsgAsync(this);
                return;
            }


            CustomWV.IsVisible = true;
            CustomWV.Source = General.UserDataInstance.GetCurrentUrl();
        }

		public void InitMainPage () {

			// Try to load saved user data:
			if (General.UserDataInstance == null) {

				try {
                    General.UserDataInstance = General.GetNativeHelper().LoadUserDataFromPreferences();
                    General.UserDataInstance.LocaleStr = General.GetNativeHelper().GetLocale().ToString();
				} catch (System.Exception) {
						// If loading failed:
					General.UserDataInstance = new UserData();
					General.UserDataInstance.InitDefaults();
                    General.UserDataInstance.LocaleStr = General.GetNativeHelper().GetLocale().ToString();
				}
			}

            CurrentHost = General.UserDataInstance.GetCurrentHost();

            // A missing host or invalid cookies fall through to the login page.
            if (CurrentHost != null && CurrentHost.AreCookiesValid()) {
                InitWebView();
                return;
			}

            GetActivityManager().ShowLoginPage(string.Empty);

        }


        protected override bool OnBackButtonPressed()
        {
            if (CustomWV != null && CustomWV.CCanGoBack) {
                CustomWV.GoBack();
                return true;
            }

            // Both branches return true, which stops the platform's default back handling.
            MessagingCenter.Send<object>(this, API.App.EVENT_LAUNCH_LOGIN_PAGE);
            return true;
        }
	}
}
