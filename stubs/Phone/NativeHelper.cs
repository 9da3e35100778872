// Stand-in for the phone's native helper: locale, preferences file, web view cookies and crash reports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

using Brarotec.AfUserData;
using Brarotec.API;
using Brarotec.Interfaces;

using Newtonsoft.Json;

namespace Brarotec.Phone
{
    public class NativeHelper : INativeHelper, INative
    {
        #region Properties
        public CookieCollection WebViewCookies { get; private set; }
        #endregion

        #region Variables
        private string gFolder;
        #endregion

        public NativeHelper(string pFolder)
        {
            gFolder = pFolder;
        }

        string GetPrefFile()
        {
            return Path.Combine(gFolder, General.PrefName + ".json");
        }

        public CultureInfo GetLocale()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetCookiesForWebView(CookieCollection pCookies)
        {
            WebViewCookies = pCookies;
        }

        public UserData LoadUserDataFromPreferences()
        {
            return JsonConvert.DeserializeObject<Dictionary<string, UserData>>(File.ReadAllText(GetPrefFile()))[General.PrefUserData];
        }

        public void SaveUserDataToPreferences(UserData pUserData)
        {
            Directory.CreateDirectory(gFolder);
            File.WriteAllText(GetPrefFile(), JsonConvert.SerializeObject(new Dictionary<string, UserData> { [General.PrefUserData] = pUserData }));
        }

        /// <summary>
        /// Plain stand-in for the crash-reporting service.
        /// </summary>
        public void InitHockeyApp()
        {
            Console.WriteLine("Crash reports registered with " + General.AndroidHockeyAppID);
        }
    }
}
