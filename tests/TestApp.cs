using System;
using System.Diagnostics;
using System.IO;
using Connectivity.Plugin;
using Handheld;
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
            foreach (var arg in new[] { dll, "--port", "0", "--data", Path.Combine(root, "tests", "portal-data.json") })
            {
                start.ArgumentList.Add(arg);
            }
            portal = Process.Start(start);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => portal.Kill(true);
            // "Portal listening on http://127.0.0.1:<port>"
            string line = portal.StandardOutput.ReadLine();
            PortalUri = line.Substring(line.IndexOf("http", StringComparison.Ordinal));
            Environment.SetEnvironmentVariable("PORTAL_BASE_URI", PortalUri);
        }
    }
}
