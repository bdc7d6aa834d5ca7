using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AndroidDevice;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Xunit;

namespace InstallerApp.Tests.App
{
    /// <summary>The app holds static state: its tests run one at a time.</summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection
    {
    }

    /// <summary>
    /// The app started on the device stand-in, as the README starts it, with its storage in a temp
    /// folder, a signed-in user, and the services server stand-in on a free loopback port that the
    /// app's config points at. What the app prints (web view, shares) is kept in Output.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        private readonly TextWriter consoleOut = Console.Out;
        private WebApplication server;

        public string DeviceDir { get; } = Path.Combine(Path.GetTempPath(), $"device-{Guid.NewGuid():N}");
        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), $"apidata-{Guid.NewGuid():N}");
        public string ServerUrl { get; }
        public StringWriter Output { get; } = new StringWriter();
        public Device Device { get; private set; }
        public JsRecorder Js { get; } = new JsRecorder();

        public AppRun(string user = "anna", string link = null, bool startServer = true, Action<AppRun> beforeStart = null)
        {
            Directory.CreateDirectory(DeviceDir);
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("ANDROID_DEVICE_DIR", DeviceDir);
            SetTimeZone("Europe/Copenhagen"); // not UTC, so times read as local time show
            User = user;
            ServerUrl = $"http://127.0.0.1:{FreePort()}";
            if (startServer) StartServer();
            beforeStart?.Invoke(this);
            Console.SetOut(Output);
            Device = Device.Start(typeof(InstallerApp.Droid.MainApp).Assembly, link);
            BrateVik.Mobile.Core.App.Host.AppConfig.BrateVikApiHost = ServerUrl;
        }

        public string User
        {
            set => Environment.SetEnvironmentVariable("INSTALLER_APP_USER", value);
        }

        public void StartServer()
        {
            server = global::ApiServer.ApiServer.Create(new[] { "--urls", ServerUrl, "--data", DataDir });
            server.StartAsync().GetAwaiter().GetResult();
        }

        public void StopServer()
        {
            server?.StopAsync().GetAwaiter().GetResult();
            server?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            server = null;
        }

        /// <summary>A request of the page through the web view's nativeHost: { status, data | error }.</summary>
        public JObject Page(string method, string url, object body = null) =>
            JObject.Parse(Device.Request(method, url, body == null ? null : JToken.FromObject(body).ToString()));

        /// <summary>A request through App.HandleRequest, with Js as the page; errors are thrown.</summary>
        public JToken Call(string method, string url, object body = null) =>
            BrateVik.Mobile.Core.App.HandleRequest(url, method, body == null ? null : JToken.FromObject(body), Js).GetAwaiter().GetResult();

        public static HttpStatusCode StatusOf(Action call)
        {
            var error = Assert.ThrowsAny<RouteHandlerException>(call);
            return error.StatueCode;
        }

        public void Dispose()
        {
            Console.SetOut(consoleOut);
            StopServer();
            Environment.SetEnvironmentVariable("INSTALLER_APP_USER", null);
            SetTimeZone(null);
            try { Directory.Delete(DeviceDir, true); Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        private static void SetTimeZone(string zone)
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>The page's side of IJsRequestHandler: the messages it was sent.</summary>
    public class JsRecorder : IJsRequestHandler
    {
        public List<(string Name, JToken Data)> Messages { get; } = new List<(string, JToken)>();

        public void DispatchJsMessage(string name, object data) => Messages.Add((name, JToken.FromObject(data)));

        public JToken Last(string name) => Messages.LastOrDefault(m => m.Name == name).Data;
    }
}
