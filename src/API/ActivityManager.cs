/*
 * Connects a page to login and navigation. It creates one AppframeLogin per manager on first
 * request. It changes the app's root page by sending messaging-center events that App subscribes
 * to. It turns known error codes into localized text taken from the owning page's view model.
 * HandleExpiredCookiesAsync only sends the user to the login page.
 */
using System.Threading.Tasks;

using Brarotec.Authentication;
using Brarotec.Interfaces;

using Xamarin.Forms;

namespace Brarotec.API
{
    internal class ActivityManager : IActivityManager
    {
        AppframeLogin AppframeLoginInstance;
        PageBase PageBaseInstance { get; set; }


        public ActivityManager(PageBase pPageBase)
        {
            PageBaseInstance = pPageBase;
        }

        public AppframeLogin GetAppframeLogin()
        {
            // This instance belongs to this manager only and is separate from the static one
            // returned by General.GetAppframeLogin.
            if (AppframeLoginInstance == null)
            {
                AppframeLoginInstance = new AppframeLogin();
            }
            return AppframeLoginInstance;
        }

        public async Task HandleExpiredCookiesAsync()
        {
            ShowLoginPage(string.Empty);
        }

        void emptyCallback() { }

        public void ShowLoginPage(string pMsg)
        {
            // App handles this event by replacing its root page with a new LoginMobile, whichever
            // page is showing.
            MessagingCenter.Send<object>(this, App.EVENT_LAUNCH_LOGIN_PAGE);
        }

        public void ShowMainPage()
        {
            MessagingCenter.Send<object>(this, App.EVENT_LAUNCH_MAIN_PAGE);
        }

        /// <summary>
        /// Maps an error code to a localized message. For example, "PHONE_NOT_FOUND" returns
        /// Strings["PHONE_NOT_FOUND"], while any unmatched value, including null, returns
        /// Strings["InvalidToken"].
        /// </summary>
        public string GetErrorMsg(string pError)
        {
            string vMsg = null;
            if (pError == General.ErrorNotRegistered)
            {
                vMsg = PageBaseInstance.ViewModel.Strings["NOT_REGISTERED"];
            }
            else if (pError == General.ErrorPhoneNotFound)
            {
                vMsg = PageBaseInstance.ViewModel.Strings["PHONE_NOT_FOUND"];
            }
            else if (pError == General.ErrorPhoneNotMatched)
            {
                vMsg = PageBaseInstance.ViewModel.Strings["PHONE_NOT_MATCHED"];
            }
            else
            {
                vMsg = PageBaseInstance.ViewModel.Strings["InvalidToken"];
            }
            return vMsg;
        }
    }
}
