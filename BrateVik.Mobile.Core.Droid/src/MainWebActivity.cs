/*
 * An Android activity that hosts the web app: it loads the configured base URL and exposes a
 * bridge object to the page's script. Calls on the bridge become requests to App.HandleRequest,
 * and native messages go back to the page as DOM custom events. Registering itself with the global
 * navigation handler lets native code send the page to another route.
 */
using System;
using System.Net;
using Android.App;
using Android.OS;
using Android.Webkit;
using BrateVik.Mobile.Core.Handlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Droid.WebActivity
{
    /// <summary>
    /// Shows the web app in a web view, answers its requests through App.HandleRequest and sends it
    /// the app's messages.
    /// </summary>
    public class MainWebActivity : Activity, IJsRequestHandler
    {
        protected WebView WebView { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            WebView = new WebView(this);
            WebView.AddJavascriptInterface(new NativeHost(this), "nativeHost");
            GlobalNavigationHandler.JsRequestHandler = this;
            SetContentView(WebView);
            WebView.LoadUrl(App.Host.AppConfig.BrateVikWebAppBaseUrl);
        }

        public void DispatchJsMessage(string name, object data)
        {
            // The name is JSON-quoted and the data is serialized as JSON, so both embed as script
            // literals. For example, ("x", new { a = 1 }) runs window.dispatchEvent(new
            // CustomEvent("x", { detail: {"a":1} })).
            WebView.EvaluateJavascript($"window.dispatchEvent(new CustomEvent({JsonConvert.ToString(name)}, {{ detail: {JsonConvert.SerializeObject(data)} }}))", null);
        }

        /// <summary>
        /// The page's "nativeHost": each request answers { status, data } or { status, error }.
        /// </summary>
        public class NativeHost
        {
            private readonly MainWebActivity activity;

            public NativeHost(MainWebActivity activity)
            {
                this.activity = activity;
            }

            public string Request(string url, string method, string body)
            {
                try
                {
                    var data = string.IsNullOrEmpty(body) ? null : JToken.Parse(body);
                    // The bridge call returns a string synchronously, so it blocks on the async
                    // handler until the result is ready.
                    var result = App.HandleRequest(url, method, data, activity).GetAwaiter().GetResult();
                    return new JObject { ["status"] = 200, ["data"] = result }.ToString(Formatting.None);
                }
                catch (Exception ex)
                {
                    // Route errors keep their own status and are logged as info with only the
                    // message. Any other exception becomes 500 and is logged with its full detail.
                    // The page gets the status and the message in either case.
                    var status = ex is RouteHandlerException routeEx ? routeEx.StatueCode : HttpStatusCode.InternalServerError;
                    if (status != HttpStatusCode.InternalServerError) App.LogInfo($"{method} {url}: {(int)status} {ex.Message}");
                    else App.LogError($"{method} {url}: {ex}");
                    return new JObject { ["status"] = (int)status, ["error"] = ex.Message }.ToString(Formatting.None);
                }
            }
        }
    }
}
