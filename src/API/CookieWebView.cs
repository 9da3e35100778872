/*
 * A WebView that keeps a reference to its owning page and a settable CCanGoBack flag; the
 * constructor only stores the page.
 */
using Brarotec.API;
using Brarotec.Interfaces;

using Xamarin.Forms;

namespace Brarotec.API
{
	public class CookieWebView : WebView
	{
        #region Properties
        public PageBase PageBaseInstance { get; set; }
        public bool CCanGoBack { get; set; }
        #endregion

        public CookieWebView (PageBase pPageBase)
		{
            PageBaseInstance = pPageBase;
        }
	}
}
