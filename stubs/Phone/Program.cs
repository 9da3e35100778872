// Stand-in for the phone: a console program that runs the app on the platform stand-in, shows the
// screen as text and takes taps and typing from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Brarotec.API;

using Xamarin.Forms;

namespace Brarotec.Phone
{
    public static class Program
    {
        static App gApp;
        static List<View> gViews = new List<View>();

        public static void Main(string[] args)
        {
            Platform.ScreenChanged = pApp => { gApp = pApp; ShowScreen(); };
            var vHelper = new NativeHelper(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), General.PrefName));
            gApp = Platform.Start(vHelper, args.FirstOrDefault());
            string vLine;
            while ((vLine = Console.ReadLine()) != null)
            {
                string[] vParts = vLine.Trim().Split(new[] { ' ' }, 2);
                int vIndex;
                if (vParts[0] == "back")
                {
                    gApp.MainPage.SendBackButtonPressed();
                }
                else if (int.TryParse(vParts[0], out vIndex) && vIndex >= 1 && vIndex <= gViews.Count)
                {
                    Use(gViews[vIndex - 1], vParts.Length > 1 ? vParts[1] : string.Empty);
                }
                ShowScreen();
            }
        }

        static void Use(View pView, string pText)
        {
            if (pView is Entry vEntry)
            {
                vEntry.Text = pText;
                // Completed fires after every typed value here. A device's Entry raises it only
                // when the user confirms with the return key.
                vEntry.SendCompleted();
            }
            else if (pView is Picker vPicker)
            {
                vPicker.SelectedIndex = vPicker.Items.IndexOf(pText);
            }
            else if (pView is Button vButton)
            {
                vButton.SendClicked();
            }
        }

        static void ShowScreen()
        {
            lock (gViews)
            {
                gViews.Clear();
                Console.WriteLine("== " + gApp.MainPage.GetType().Name);
                ShowElement(gApp.MainPage);
            }
        }

        static void ShowElement(Element pElement)
        {
            foreach (Element vChild in ((IElementController)pElement).LogicalChildren)
            {
                if (vChild is Page vPage)
                {
                    Console.WriteLine("-- Tab: " + vPage.Title);
                }
                else if (vChild is View vView && vView.IsVisible && Describe(vView) is string vText)
                {
                    gViews.Add(vView);
                    Console.WriteLine($"{gViews.Count}. {vText}");
                }
                ShowElement(vChild);
            }
        }

        static string Describe(View pView)
        {
            switch (pView)
            {
                case Label vLabel: return "Label: " + vLabel.Text;
                case Entry vEntry: return $"Entry [{vEntry.Placeholder}]: {(vEntry.IsPassword && !string.IsNullOrEmpty(vEntry.Text) ? "***" : vEntry.Text)}";
                case Button vButton: return $"Button ({vButton.Text})";
                case Picker vPicker: return $"Picker [{vPicker.Title}]: {string.Join(" | ", vPicker.Items)} > {vPicker.SelectedItem}";
                case WebView vWebView: return "WebView: " + (vWebView.Source as UrlWebViewSource)?.Url;
                default: return null;
            }
        }
    }
}
