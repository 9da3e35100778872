/*
 * Keeps the user's locale string and a single host, which InitDefaults fills with the app's
 * default host name and URL.
 */
using Brarotec.API;

namespace Brarotec.AfUserData
{
    public class UserData
    {
        public string LocaleStr { get; set; }
        public Host Host { get; set; }

        public void InitDefaults()
        {
            Host = new Host { HostName = General.DefaultHostName, HostUrl = General.DefaultHostUrl };
        }

        public Host GetCurrentHost()
        {
            return Host;
        }

        public string GetCurrentUrl()
        {
            // Null when no host has been set yet.
            return GetCurrentHost()?.HostUrl;
        }
    }
}
