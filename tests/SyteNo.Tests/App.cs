using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Android.Host;
using AppApiServer;
using Microsoft.AspNetCore.Builder;
using SyteNo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyteNo.Tests
{
    /// <summary>
    /// one test's world: the service replacement in this process with fresh seed data, a new device data folder (HOME)
    /// </summary>
    public class App : IDisposable
    {
        // one port for the run: DBInitializer keeps its client across downloads
        static readonly int port = FreePort();
        readonly WebApplication web;

        public App()
        {
            Server = Data.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
            Url = "http://127.0.0.1:" + port;
            web = AppApiServer.Server.Build(new[] { "--urls", Url }, Server);
            // Waits until the server listens, so the app's first request does not fail.
            web.StartAsync().Wait();
            Home = Path.Combine(Path.GetTempPath(), "syteno-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            // A new HOME per test gives the app an empty data folder, so no database or
            // preferences carry over from an earlier test.
            Environment.SetEnvironmentVariable("HOME", Home);
            // Points the app at this test's server before the app is launched.
            Constants.WebServiceUrl = Url;
        }

        public Data Server { get; private set; }
        public string Url { get; private set; }
        public string Home { get; private set; }

        /// <summary>starts the app; with a user, logs in and waits for the projects</summary>
        public void Start(string user = null, string password = null)
        {
            Device.Launch(typeof(Constants).Assembly);
            if (user == null)
                return;
            Device.Type("txtUserName", user);
            Device.Type("txtPassword", password);
            Device.Tap("btnLogin");
            Wait("== ProjectsActivity");
        }

        public static void Wait(string text)
        {
            // The screen dump goes into the failure message to show what was on screen instead.
            Assert.True(Device.Wait(text, TimeSpan.FromSeconds(60)), "not shown: " + text + "\n" + Device.Screen(false));
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port. The port is released at once, so the server
            // binds it later and another process could take it in between.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        public void Dispose()
        {
            web.StopAsync().Wait();
            // Recursive, since the app leaves its database and files in the folder.
            Directory.Delete(Home, true);
        }
    }
}
