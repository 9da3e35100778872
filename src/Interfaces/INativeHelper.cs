/*
 * Declares the platform services the shared code needs: device locale, web view cookies, and user
 * data kept in preferences.
 */
using System.Globalization;
using System.Net;

using Brarotec.AfUserData;

namespace Brarotec.Interfaces
{
    public interface INativeHelper
    {
        CultureInfo GetLocale();
        void SetCookiesForWebView(CookieCollection pCookies);
        UserData LoadUserDataFromPreferences();
        void SaveUserDataToPreferences(UserData pUserData);
    }
}
