using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Connectivity.Plugin;
using Handheld;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the app as the host does: the portal replacement on a free loopback port (once per
    /// process, since the app reads its address at start), a fresh HOME, then MainActivity on
    /// the device.
    /// </summary>
    static class TestApp
    {
        static Process portal;
        static bool storeOpened;

        public static string Home { get; private set; }

        public static string PortalUri { get; private set; }

        public static string Documents => Path.Combine(Home, "Documents");

        public static void Start()
        {
            StartPortal();
            Handset.Reset();
            CrossConnectivity.Current.IsConnected = true;
            Home = Directory.CreateTempSubdirectory("home").FullName;
            Environment.SetEnvironmentVariable("HOME", Home);
            if (storeOpened)
            {
                // The device makes the app's folder when it starts; the store opens there.
                Directory.CreateDirectory(Documents);
                // The app keeps its store in a static field; a new process would open the store of
                // the new HOME, so this does what a restart would.
                Handset.OnMain(() => JalbeNex.App.SQLiteDatabase = new JalbeNex.Data.SQLiteDB());
            }
            Handset.Start();
            storeOpened = true;
        }

        /// <summary>
        /// Stops the app and starts it again in the same HOME, as a user reopening it.
        /// </summary>
        public static void Restart()
        {
            Handset.Reset();
            Handset.Start();
        }

        /// <summary>
        /// Eleni, the portal's user in the test data, signs in through the menu's login page; the
        /// app answers with its success alert and goes home.
        /// </summary>
        public static void SignIn()
        {
            Handset.Tap("BottomMenuMenuButton");
            Handset.Tap("MenuLoginButton");
            Handset.Type("UsernameEntry", "eleni@example.gr");
            Handset.Type("PasswordEntry", "agia-sofia");
            Handset.Tap("LoginButton");
            Answer(JalbeNex.Resources.AppResources.Success);
        }

        /// <summary>
        /// The dialog in front has this title; its first button is pressed.
        /// </summary>
        public static void Answer(string title)
        {
            Assert.Equal(title, Handset.Dialog?.Title);
            Handset.Press(Handset.Dialog.Buttons[0]);
        }

        /// <summary>
        /// A document of the portal's folder 10181/0, as anyone may download it.
        /// </summary>
        public static byte[] PortalDocument(string name)
        {
            return new System.Net.Http.HttpClient().GetByteArrayAsync(PortalUri + "/documents/10181/0/" + name).Result;
        }

        /// <summary>
        /// A JSON web service's answer for a ServiceUris path, as the app's service account gets it.
        /// </summary>
        public static string PortalService(string path)
        {
            var client = new System.Net.Http.HttpClient();
            client.DefaultRequestHeaders.Add("Authorization", "Basic " + JalbeNex.Helpers.Constants.AuthToken);
            return client.GetStringAsync(PortalUri + "/api/jsonws/" + path).Result;
        }

        /// <summary>
        /// The rows a list view of the shown page holds: "text|detail" for a text cell, else the
        /// first label of the cell's grid.
        /// </summary>
        public static string[] Rows(string list)
        {
            return Handset.OnMain(() => ((ITemplatedItemsView<Cell>)Handset.Find(list)).TemplatedItems
                .Select(c => c is TextCell t ? t.Text + "|" + t.Detail : ((Label)((Grid)((ViewCell)c).View).Children[0]).Text).ToArray());
        }

        /// <summary>
        /// Whether the shown page's busy overlay (the grid around its activity indicator) shows.
        /// </summary>
        public static bool Busy()
        {
            return Handset.OnMain(() => Overlay(Handset.Page));
        }

        static bool Overlay(Element element)
        {
            return element is ActivityIndicator indicator ? ((VisualElement)indicator.Parent).IsVisible : ((IElementController)element).LogicalChildren.Any(Overlay);
        }

        /// <summary>
        /// The portal goes out of reach; the next Start starts it again on the same address.
        /// </summary>
        public static void StopPortal()
        {
            portal.Kill(true);
            portal.WaitForExit();
            portal = null;
        }

        public static string Setting(string key)
        {
            return Handset.OnMain(() => JalbeNex.App.SQLiteDatabase.GetApplicationSetting(key).Description);
        }

        static void StartPortal()
        {
            if (portal != null)
            {
                return;
            }
            // tests/bin/<configuration>/net10.0 -> the portal's build of the same configuration.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            string root = output.Parent.Parent.Parent.Parent.FullName;
            string dll = Path.Combine(root, "stubs", "Portal", "bin", output.Parent.Name, output.Name, "Portal.dll");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            string port = PortalUri != null ? new Uri(PortalUri).Port.ToString() : "0";
            foreach (var arg in new[] { dll, "--port", port, "--data", Path.Combine(root, "tests", "portal-data.json") })
            {
                start.ArgumentList.Add(arg);
            }
            portal = Process.Start(start);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => portal?.Kill(true);
            // "Portal listening on http://127.0.0.1:<port>"
            string line = portal.StandardOutput.ReadLine();
            PortalUri = line.Substring(line.IndexOf("http", StringComparison.Ordinal));
            Environment.SetEnvironmentVariable("PORTAL_BASE_URI", PortalUri);
        }
    }
}
