/*
 * Sets up the application when it is constructed. It resizes the Android window for the soft
 * keyboard, loads localization from this assembly, shows the web view page as root, and then
 * listens for three messaging events. Each event replaces MainPage with a new page. Other classes
 * change screens by sending these event names with an object-typed sender. On start it passes
 * crash-reporting setup to the native layer, but only if one has been registered.
 */
using System;
using System.Reflection;

using Brarotec.AfUserData;
using Brarotec.Authentication.UI;
using Brarotec.Activities;
using Brarotec.Interfaces;

using Xamarin.Forms;

namespace Brarotec.API 
{
	public class App : Application, INative
    {
        #region Properties
        WebViewActivity MainActivityInstance { get; set; }

        public static string EVENT_LAUNCH_LOGIN_PAGE = "EVENT_LAUNCH_LOGIN_PAGE";
        public static string EVENT_LAUNCH_DEBUG_LOGIN = "EVENT_LAUNCH_DEBUG_LOGIN";
        public static string EVENT_LAUNCH_MAIN_PAGE = "EVENT_LAUNCH_MAIN_PAGE";
        #endregion

        public App()
        {
            // Resize shrinks the window when the soft keyboard opens, so focused inputs are not
            // hidden under it.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(this, Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            // This reads NativeHelperInstance for the device locale, so General.Init must have run
            // before App is constructed.
            General.InitLocalization(GetType().GetTypeInfo().Assembly);

            SetMainPageAsRootPage(null);

            // The subscriptions use the object type argument, so only messages sent as
            // Send<object>, as ActivityManager does, reach these handlers.
            MessagingCenter.Subscribe<object>(this, EVENT_LAUNCH_LOGIN_PAGE, SetLoginPageAsRootPage);
            MessagingCenter.Subscribe<object>(this, EVENT_LAUNCH_DEBUG_LOGIN, SetDebugLoginPageAsRootPage);
            MessagingCenter.Subscribe<object>(this, EVENT_LAUNCH_MAIN_PAGE, SetMainPageAsRootPage);
        }

        void SetLoginPageAsRootPage(object sender)
        {
            MainPage = new LoginMobile();
        }

        void SetDebugLoginPageAsRootPage(object sender)
        {
            MainPage = new LoginTabbedPage();
        }

        void SetMainPageAsRootPage(object sender)
        {
            // A new page is built on every switch, so the previous page and its navigation state
            // are dropped.
            MainActivityInstance = new WebViewActivity();
            MainPage = MainActivityInstance;
        }

        public void InitHockeyApp()
        {
            // NativeInstance is set only by General.Init; until then crash-reporting setup is
            // skipped.
            if (General.NativeInstance != null)
            {
                General.NativeInstance.InitHockeyApp();
            }
        }

        protected override void OnStart ()
		{
            // Handle when your app starts
            InitHockeyApp();
		}
	}
}
