/*
 * Provides the view model shared by pages, which exposes localized strings and the colors from
 * General. Also provides the page base, which creates its ActivityManager in the constructor, so
 * every page owns one manager bound to itself.
 */
using Brarotec.Interfaces;

using I18NPortable;

using Xamarin.Forms;

namespace Brarotec.API
{
    public class ViewModel : IViewModel
    {
        public II18N Strings { get { return I18N.Current; } }

        public string MainColor { get { return General.MainColor; } }
        public string ThemeColor { get { return General.ThemeColor; } }
    }

	public class PageBase : ViewPage<ViewModel>, IPageBase
	{
        #region Variables
        private IActivityManager gActivityManager;
        #endregion

        public PageBase() : base()
		{
			GetActivityManager();
        }

        /// <summary>
        /// Creates the manager on first use and returns that same instance afterwards.
        /// </summary>
        public IActivityManager GetActivityManager()
        {
			if (gActivityManager == null)
			{
				gActivityManager = new ActivityManager(this);
			}

			return gActivityManager;
		}
	}
}
