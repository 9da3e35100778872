/*
 * Talks to the host's login endpoint over HTTP: it fetches login options, logs in by SMS token, or
 * logs in by username and password. Each call builds an HttpClient on the host's cookie container
 * and base URI, and asks for JSON. After the response it calls RefreshCookieCollection so the host
 * sees the server's cookies. On success the login methods save General.UserDataInstance to
 * preferences; on failure they throw with the server's error text. The Json classes are filled by
 * Newtonsoft field-name matching.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Brarotec.API;
using Brarotec.AfUserData;
using Newtonsoft.Json;

namespace Brarotec.Authentication
{
	#region JSON elements
	public class JsonLoginOptions
	{
		public System.Collections.Generic.List<JsonLoginParameter> parameters;
		public JsonLoginButton primaryButton;
		public JsonLoginButton logoutButton;
		public System.Collections.Generic.List<JsonLoginAlternative> alternatives;
	}

	public class JsonLoginParameter
	{
		public string name;
		public string type;
		public string icon;
		public string caption;
		public string inputType;
		public System.Collections.Generic.List<System.Collections.Generic.List<HostAndProject>> valueList;
	}

	public class HostAndProject
	{
		public int Prosjekt_ID;
		public string Prosjekt;
		public string HostName;
		public string HostUrl;
	}

	public class JsonLoginButton
	{
		public string actionUrl;
		public bool disalbed;
		public string name;
		public string text;
	}

	public class JsonLoginAlternative
	{
		public string name;
		public string text;
		public bool disalbed;
		public string actionUrl;
	}

	/// <summary>
	/// A login counts as successful only when Success is true and Error is null.
	/// </summary>
	public class JsonResults
	{
		public bool Success { get; set; }
		public string Error { get; set; }
	}
	#endregion

	public class AppframeLogin
	{
		#region Variables
		private LoginVM loginHandler;
		#endregion
		public AppframeLogin()
		{

		}

		public LoginVM GetLoginVM()
		{
			// The LoginVM is created once, bound to this instance, and reused.
			if (loginHandler == null)
			{
				loginHandler = new LoginVM(this);
			}

			return loginHandler;
		}

		public async Task<JsonLoginOptions> RetrieveLoginOptions(Host pHost)
		{
			// Fails before any network call when the host has no URL.
			if (string.IsNullOrEmpty(pHost.HostUrl))
			{
				throw new Exception("Missing Host Url");
			}
			JsonLoginOptions vJson = new JsonLoginOptions();

			// The client shares the host's cookie container, so cookies set by the server land
			// there. The using declaration disposes the client when the method exits, after the
			// awaited request.
			using var client = new HttpClient(
					new HttpClientHandler()
					{
						CookieContainer = pHost.GetCookieContainer()
					}
				)
			{ BaseAddress = pHost.GetHostUri() };

			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add(
				new MediaTypeWithQualityHeaderValue("application/json"));

			// vJson is assigned inside the lambda, and awaiting the lambda ensures it is set
			// before returning. An empty body deserializes to null, and malformed JSON throws to
			// the caller.
			await Task.Run(async () => {
				var response = await client.GetAsync(General.LoginPartURL);
				var bytes = await response.Content.ReadAsByteArrayAsync();

				string result = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				vJson = JsonConvert.DeserializeObject<JsonLoginOptions>(result);
				pHost.RefreshCookieCollection();
			});
			
			return vJson;
		}

		public async Task<bool> LoginMobileAsync(Host pHost)
		{
			bool vSuccess = false;
			if (string.IsNullOrEmpty(pHost.Login))
			{
				throw new Exception("Missing Mobile Phone Number");
			}
			if (string.IsNullOrEmpty(pHost.HostUrl))
			{
				throw new Exception("Missing Host Url");
			}

			JsonResults vJson = new JsonResults();

			using var client = new HttpClient(
					new HttpClientHandler()
					{
						CookieContainer = pHost.GetCookieContainer()
					}
				)
			{ BaseAddress = pHost.GetHostUri() };

			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add(
				new MediaTypeWithQualityHeaderValue("application/json"));
			
			// The form carries the host's SMS number and SMS token as posted fields.
			var vFormContent = new FormUrlEncodedContent(new[] {
				new System.Collections.Generic.KeyValuePair<string, string>("smsnumber", pHost.GetSMSNumber()),
				new System.Collections.Generic.KeyValuePair<string, string>("SMS_token", pHost.SMSToken)
			});

			await Task.Run(async () => {
				var response = await client.PostAsync(General.LoginPartURLMobile, vFormContent);
				var result = await response.Content.ReadAsStringAsync();

				pHost.RefreshCookieCollection();

				vJson = JsonConvert.DeserializeObject<JsonResults>(result);
			}).ContinueWith(task => {
				if (task.IsFaulted)
				{
					throw task.Exception.InnerException;
				}
				// Example outcomes: {"Success":true} saves preferences and returns true.
				// {"Error":"Failed to send SMS"} clears cookies and throws with that text.
				// {"Success":false} with no Error matches neither branch and returns false without
				// throwing.
				if (vJson != null)
				{
					if (vJson.Success && vJson.Error == null)
					{
						General.GetNativeHelper().SaveUserDataToPreferences(General.UserDataInstance);
						vSuccess = true;
					}
					else if (vJson.Error != null)
					{
						if (vJson.Error == "Failed to send SMS")
						{
							pHost.ClearCookies();
						}
						throw new Exception(vJson.Error);
					}
				}
				else
				{
					throw new Exception("Login failed");
				}
			});

			return vSuccess;
		}

		public async Task<bool> LoginUnPw(Host pHost, string Password)
		{
			bool vSuccess = false;
			if (string.IsNullOrEmpty(pHost.Login))
			{
				throw new Exception("Missing Login");
			}
			if (string.IsNullOrEmpty(pHost.HostUrl))
			{
				throw new Exception("Missing Host Url");
			}
			if (string.IsNullOrEmpty(Password))
            {
                throw new Exception("Missing Password");
            }

			JsonResults vJson = new JsonResults();

			using var client = new HttpClient(
					new HttpClientHandler()
					{
						CookieContainer = pHost.GetCookieContainer()
					}
				)
			{ BaseAddress = pHost.GetHostUri() };

			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.Accept.Add(
				new MediaTypeWithQualityHeaderValue("application/json"));

			// Posts a password grant to the same path that RetrieveLoginOptions reads with GET.
			var vFormContent = new FormUrlEncodedContent(new[] {
				new System.Collections.Generic.KeyValuePair<string, string>("grant_type", "password"),
				new System.Collections.Generic.KeyValuePair<string, string>("username", pHost.Login),
                new System.Collections.Generic.KeyValuePair<string, string>("password", Password)
            });

			await Task.Run(async () => {
				var response = await client.PostAsync(General.LoginPartURL, vFormContent);
				var result = await response.Content.ReadAsStringAsync();

				pHost.RefreshCookieCollection();

				vJson = JsonConvert.DeserializeObject<JsonResults>(result);
			}).ContinueWith(task => {
				if (task.IsFaulted)
				{
					throw task.Exception.InnerException;
				}
				if (vJson != null)
				{
					if (vJson.Success && vJson.Error == null)
					{
						General.GetNativeHelper().SaveUserDataToPreferences(General.UserDataInstance);
						vSuccess = true;
					}
					else if (vJson.Error == null)
                    {
                        throw new Exception("Login failed");
                    }
					else if (vJson.Error != null)
					{
						// The same SMS-failure check as the mobile login; if it matches, cookies
						// are cleared before throwing.
						if (vJson.Error == "Failed to send SMS")
						{
							pHost.ClearCookies();
						}
						throw new Exception(vJson.Error);
					}
				}
				else
				{
					throw new Exception("Login failed");
				}
			});

			return vSuccess;
		}
	}
}
