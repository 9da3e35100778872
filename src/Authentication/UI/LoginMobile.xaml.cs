/*
 * Drives the SMS login screen. Send code calls LoginAsync with an empty token so the server sends
 * a code. Log in sends the typed code and opens the main page on success.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brarotec.API;

namespace Brarotec.Authentication.UI {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginMobile : PageBase {

		public LoginMobile () {
			InitializeComponent ();
		}

		async void OnSendCodeClicked (object sender, EventArgs e) {
			// The result is dropped, so success shows nothing and only a failure gives
			// LoginAsync's alert.
			await LoginAsync (string.Empty);
		}

		async void OnLogInClicked (object sender, EventArgs e) {
			if (await LoginAsync (CodeEntry.Text)) {
				GetActivityManager ().ShowMainPage ();
			}
		}

		void OnDebugLoginClicked (object sender, EventArgs e) {
			MessagingCenter.Send<object> (this, App.EVENT_LAUNCH_DEBUG_LOGIN);
		}

		/// <summary>
		/// A failed step shows the server's error as a text from the locale file.
		/// </summary>
		async Task<bool> LoginAsync (string pSMSToken) {
			string vError = null;
			try {
				if (await GetActivityManager ().GetAppframeLogin ().GetLoginVM ().LoginMobileAsync (PhoneEntry.Text, pSMSToken)) {
					return true;
				}
			} catch (Exception vException) {
				vError = vException.Message;
			}
			// Reached on an exception and on a false result; in the latter case vError is still
			// null when handed to GetErrorMsg.
			await DisplayAlert (ViewModel.Strings["Warning"], GetActivityManager ().GetErrorMsg (vError), ViewModel.Strings["OK"]);
			return false;
		}
	}
}
