/*
 * Holds app-wide static settings and shared state: host URLs and login paths, error codes,
 * preference keys, colors, and the native helper that Init registers. InitLocalization sets up
 * I18N and picks the language matching the device locale, so Init must be called first. It also
 * holds a lazily created shared login client and hooks the main page sets for its actions.
 * ShowErrorMsgAsync shows a no-internet alert and then returns to the root of a navigation stack.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Brarotec.AfUserData;
using Brarotec.Authentication;
using Brarotec.Interfaces;

using I18NPortable;

using Xamarin.Forms;

namespace Brarotec.API
{
	public class General
	{
        #region Properties
        public static string DefaultLanguage = "en";
        public static string ThemeColor = "#fff";
        public static string MainColor = "#006fce";

        public static string IOSHockeyAppID = "YOUR_IOS_HOCKEYAPP_ID";
        public static string AndroidHockeyAppID = "YOUR_ANDROID_HOCKEYAPP_ID";

        public static string PrefUserData = "UserData";
        public static string PrefName = "Brarotec";

        public static string DefaultHostName = "Brarotec";
        public static string UrlStart = "https://";
        public static string DefaultHostUrl = "https://m-dev-test.example";
        public static string TestHostUrl = "https://m-dev-test.example";
        public static string LoginPartURL = "/login?ReturnUrl=%2f";
        public static string LoginPartURLMobile = "/login?sms=";

        /// <summary>
        /// These codes are compared against login errors in ActivityManager.GetErrorMsg and double
        /// as the string keys for their messages.
        /// </summary>
        public static string ErrorNotRegistered = "NOT_REGISTERED";
        public static string ErrorPhoneNotFound = "PHONE_NOT_FOUND";
        public static string ErrorPhoneNotMatched = "PHONE_NOT_MATCHED";
        #endregion

        #region Variables
        static AppframeLogin afLogin = null;
        #endregion
        public static AfUserData.UserData UserDataInstance;

        public static INativeHelper NativeHelperInstance { get; private set; }
        public static INative NativeInstance { get; private set; }

        public static Action MainPageBaseActionInstance { get; set; }
        public static Action<bool> MainPageBaseActionBtnInstance { get; set; }

        public static NavigationPage WebBrowserPage { get; internal set; }

        public static void Init(object pNativeHelper)
        {
            // Both casts apply to the same object, so it must implement INativeHelper and INative;
            // otherwise an InvalidCastException is thrown.
            NativeHelperInstance = (INativeHelper)pNativeHelper;
            NativeInstance = (INative)pNativeHelper;
        }

        /// <summary>
        /// Returns the language whose locale matches the device's two-letter code, for example "nb"
        /// from "nb-NO". If none matches, it falls back to the "en" language; First throws if "en"
        /// itself is not among the available languages.
        /// </summary>
        static I18NPortable.PortableLanguage GetCurrentLanguage() {
            CultureInfo vCI = NativeHelperInstance.GetLocale();
            var availableLanguages = I18NPortable.I18N.Current.Languages;
            var vDefaultLanguage = availableLanguages.Where(x => x.Locale == DefaultLanguage).First();
            return availableLanguages
                .Where(x => x.Locale == vCI.TwoLetterISOLanguageName)
                .DefaultIfEmpty(vDefaultLanguage)
                .First();
        }

        public static void InitLocalization(Assembly pAssembly)
        {
            // The fallback is set before Init, and Language is assigned only afterwards, once Init
            // has loaded the assembly's locales.
            I18NPortable.I18N.Current
                .SetFallbackLocale(DefaultLanguage)
                .Init(pAssembly);

            I18NPortable.I18N.Current.Language = GetCurrentLanguage();
        }


        internal static AppframeLogin GetAppframeLogin()
        {
            // A single static instance is shared by every caller of this method.
            if (afLogin == null)
            {
                afLogin = new AppframeLogin();
            }
            return afLogin;
        }

        public static INativeHelper GetNativeHelper()
        {
            return NativeHelperInstance;
        }

        public static void SetMainPageBase(Action pMainPageBase)
        {
            // A null argument is ignored, so the previously registered action stays in place.
            if (pMainPageBase != null)
            {
                MainPageBaseActionInstance = pMainPageBase;
            }
        }

        public static void UseMainPageBaseBtn(bool pShouldHideAll)
        {
            // Does nothing until the main page has registered a handler.
            if (MainPageBaseActionBtnInstance != null)
            {
                MainPageBaseActionBtnInstance(pShouldHideAll);
            }
        }

        /// <summary>
        /// Task.Run only launches the work; DisplayAlert and navigation are marshalled back onto
        /// the UI thread. The method is async void, so callers cannot await the alert or catch its
        /// errors.
        /// </summary>
        public static async void ShowErrorMsgAsync(PageBase pPageBase)
        {
            await Task.Run(() => {
                Device.BeginInvokeOnMainThread(async () => {
                    await pPageBase.DisplayAlert(pPageBase.ViewModel.Strings["Warning"], pPageBase.ViewModel.Strings["NotInternetAccess"], pPageBase.ViewModel.Strings["OK"]);
                    // After the alert, goes back to the root page of a navigation page and shows the
                    // main page buttons again.
                    if (Application.Current.MainPage is NavigationPage)
                    {
                        await Application.Current.MainPage.Navigation.PopToRootAsync();
                    }
                    // Passing false asks the registered handler to show the main page buttons
                    // again.
                    UseMainPageBaseBtn(false);
                });
            });
        }
    }
}
