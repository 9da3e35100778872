using System;
using System.Linq;
using System.Net;

namespace Brarotec.AfUserData
{
    public class Host
    {
        #region Properties
        public string HostName { get; set; }
        public string HostUrl { get; set; }
        /// <summary>
        /// The user name, or the phone number for SMS login.
        /// </summary>
        public string Login { get; set; }
        public string SMSToken { get; set; }
        public CookieCollection Cookies { get; set; } = new CookieCollection();
        #endregion

        #region Variables
        private CookieContainer gCookieContainer;
        #endregion

        public Uri GetHostUri()
        {
            return new Uri(HostUrl);
        }

        /// <summary>
        /// Not saved with the user data: made once from the saved Cookies, so they go out with requests.
        /// </summary>
        public CookieContainer GetCookieContainer()
        {
            if (gCookieContainer == null)
            {
                gCookieContainer = new CookieContainer();
                gCookieContainer.Add(Cookies);
            }
            return gCookieContainer;
        }

        public void RefreshCookieCollection()
        {
            Cookies = GetCookieContainer().GetCookies(GetHostUri());
        }

        public void ClearCookies()
        {
            Cookies = new CookieCollection();
            gCookieContainer = null;
        }

        public bool AreCookiesValid()
        {
            return Cookies.Count > 0 && !Cookies.Cast<Cookie>().Any(x => x.Expired);
        }

        public string GetSMSNumber()
        {
            return Login.Replace(" ", string.Empty);
        }
    }
}
