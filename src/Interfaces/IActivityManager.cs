/*
 * Declares what pages ask of the activity manager: the login object, page switches, expired-cookie
 * handling and error texts.
 */
using System.Threading.Tasks;

using Brarotec.Authentication;

namespace Brarotec.Interfaces
{
    public interface IActivityManager
    {
        AppframeLogin GetAppframeLogin();
        Task HandleExpiredCookiesAsync();
        void ShowLoginPage(string pMsg);
        void ShowMainPage();
        string GetErrorMsg(string pError);
    }
}
