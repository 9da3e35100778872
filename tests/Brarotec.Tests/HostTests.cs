/*
 * Tests Host's cookie rules. AreCookiesValid needs at least one cookie and no expired one. Cookies
 * serialized with Json.NET come back and are sent by the rebuilt cookie container.
 */
using System;
using System.Net;

using Brarotec.AfUserData;

using Newtonsoft.Json;

using Xunit;

namespace Brarotec.Tests
{
    public class HostTests
    {
        /// <summary>
        /// Expiry is pHours from now, so a negative value such as -1 gives a cookie that has
        /// already expired.
        /// </summary>
        static Cookie MakeCookie(string pName, double pHours)
        {
            return new Cookie(pName, "1", "/", "127.0.0.1") { Expires = DateTime.Now.AddHours(pHours) };
        }

        [Fact]
        public void CookiesAreValidWhenThereAreSomeAndNoneHasExpired()
        {
            var vHost = new Host { HostUrl = "http://127.0.0.1:5080" };
            Assert.False(vHost.AreCookiesValid());
            vHost.Cookies.Add(MakeCookie("session", 1));
            Assert.True(vHost.AreCookiesValid());
            vHost.Cookies.Add(MakeCookie("old", -1));
            Assert.False(vHost.AreCookiesValid());
        }

        [Fact]
        public void SavedCookiesSurviveJsonAndGoOutWithRequests()
        {
            var vHost = new Host { HostUrl = "http://127.0.0.1:5080" };
            vHost.Cookies.Add(MakeCookie("session", 1));

            Host vLoaded = JsonConvert.DeserializeObject<UserData>(JsonConvert.SerializeObject(new UserData { Host = vHost })).GetCurrentHost();

            Assert.True(vLoaded.AreCookiesValid());
            // The container is built from the loaded Cookies on first use, so this header shows
            // the cookie came back with a domain and path that still match the host URL.
            Assert.Equal("session=1", vLoaded.GetCookieContainer().GetCookieHeader(vLoaded.GetHostUri()));
        }
    }
}
