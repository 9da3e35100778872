using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Brarotec.AfUserData;
using Brarotec.API;

namespace Brarotec.Authentication
{
	/// <summary>
	/// Logs in on the current host, so a successful login saves that host's cookies with the user data.
	/// </summary>
	public class LoginVM
	{
		#region Variables
		private AppframeLogin gAppframeLogin;
		#endregion

		public LoginVM(AppframeLogin pAppframeLogin)
		{
			gAppframeLogin = pAppframeLogin;
		}

		/// <summary>
		/// An empty pSMSToken asks the server to send the code.
		/// </summary>
		public Task<bool> LoginMobileAsync(string pPhoneNumber, string pSMSToken)
		{
			Host vHost = General.UserDataInstance.GetCurrentHost();
			vHost.Login = pPhoneNumber;
			vHost.SMSToken = pSMSToken ?? string.Empty;
			return gAppframeLogin.LoginMobileAsync(vHost);
		}

		public async Task<List<HostAndProject>> GetProjectsAsync(string pHostUrl)
		{
			Host vHost = General.UserDataInstance.GetCurrentHost();
			vHost.HostUrl = pHostUrl;
			JsonLoginOptions vOptions = await gAppframeLogin.RetrieveLoginOptions(vHost);
			return vOptions.parameters
				.Where(x => x.valueList != null)
				.SelectMany(x => x.valueList.SelectMany(y => y))
				.ToList();
		}

		public Task<bool> LoginUnPwAsync(string pHostName, string pHostUrl, string pLogin, string pPassword)
		{
			Host vHost = General.UserDataInstance.GetCurrentHost();
			vHost.HostName = pHostName;
			vHost.HostUrl = pHostUrl;
			vHost.Login = pLogin;
			return gAppframeLogin.LoginUnPw(vHost, pPassword);
		}
	}
}
