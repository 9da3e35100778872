/*
 * Runs the password login tabs. A completed host URL loads that host's projects into the picker.
 * Picking a project sets the host name and URL to log in with, and a successful login opens the
 * main page. Failures of either server call show as alerts through DebugPage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brarotec.API;

namespace Brarotec.Authentication.UI {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginTabbedPage : TabbedPage {

		private List<HostAndProject> Projects = new List<HostAndProject> ();
		/// <summary>
		/// Needs General.UserDataInstance set before the page is built. Only a project pick changes
		/// it, so a login without a pick keeps the current host's name even for a retyped URL.
		/// </summary>
		private string HostName = General.UserDataInstance.GetCurrentHost ().HostName;

		public LoginTabbedPage () {
			InitializeComponent ();
			HostUrlEntry.Text = General.UserDataInstance.GetCurrentUrl ();
		}

		LoginVM GetLoginVM () {
			return DebugPage.GetActivityManager ().GetAppframeLogin ().GetLoginVM ();
		}

		async void OnHostUrlCompleted (object sender, EventArgs e) {
			try {
				Projects = await GetLoginVM ().GetProjectsAsync (HostUrlEntry.Text);
			} catch (Exception vException) {
				await ShowErrorAsync (vException.Message);
				return;
			}
			// Reached only on success; a failed call returned above, keeping the previous projects
			// and picker items.
			ProjectPicker.Items.Clear ();
			foreach (HostAndProject vProject in Projects) {
				ProjectPicker.Items.Add (vProject.Prosjekt);
			}
		}

		void OnProjectSelected (object sender, EventArgs e) {
			if (ProjectPicker.SelectedIndex < 0) {
				return;
			}
			// Items were added in Projects order, so the picker index selects the matching
			// project.
			HostAndProject vProject = Projects[ProjectPicker.SelectedIndex];
			HostName = vProject.HostName;
			HostUrlEntry.Text = vProject.HostUrl;
		}

		async void OnLogInClicked (object sender, EventArgs e) {
			try {
				if (await GetLoginVM ().LoginUnPwAsync (HostName, HostUrlEntry.Text, UserEntry.Text, PasswordEntry.Text)) {
					DebugPage.GetActivityManager ().ShowMainPage ();
				}
			} catch (Exception vException) {
				await ShowErrorAsync (vException.Message);
			}
		}

		Task ShowErrorAsync (string pMsg) {
			return DebugPage.DisplayAlert (DebugPage.ViewModel.Strings["Warning"], pMsg, DebugPage.ViewModel.Strings["OK"]);
		}
	}
}
