/*
 * Checks that starting the app reads its configuration, loads the web view at the configured
 * address, and routes every handler scope. Unknown scopes, routes or methods must answer 404.
 * Scopes with no embedded UI JSON must answer an empty object on their ui route.
 */
using System.IO;
using System.Linq;
using BrateVik.Mobile.Core.Handlers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace InstallerApp.Tests.App
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void Start_ReadsConfigFromStringsAndAnswersEveryHandler()
        {
            using var run = new AppRun();

            // The configuration is read from the static Host.AppConfig that the start fills in,
            // not from the run object.
            var config = (InstallerAppConfig)BrateVik.Mobile.Core.App.Host.AppConfig;
            Assert.Equal("https://installer-app.example/spa", config.BrateVikWebAppBaseUrl);
            Assert.Equal("installer-app", config.AuthConfig.ClientId);
            Assert.Contains("WEBVIEW load https://installer-app.example/spa", run.Output.ToString());

            // Each scope is checked on three routes: http ui, store get and analytics log-event.
            var scopes = new[] { "tormenex", "brivonor", "elmetro", "renvivex", "fhh", "dravolix", "hex-finder", "hhw", "projects" };
            foreach (var scope in scopes)
            {
                Assert.Equal(200, run.Page("get", $"http://{scope}/ui").Value<int>("status"));
                Assert.Equal(200, run.Page("post", $"store://{scope}/get?key=nothing").Value<int>("status"));
                Assert.Equal(200, run.Page("post", $"analytics://{scope}/log-event", new { name = "e" }).Value<int>("status"));
            }
            // The installer-app store is also reached with a get, while the loop above uses post.
            Assert.Equal(200, run.Page("get", "store://installer-app/get?key=x").Value<int>("status"));
            Assert.Equal(200, run.Page("get", "http://clients-service/all").Value<int>("status"));
            Assert.Equal(200, run.Page("get", "http://projects-service/all").Value<int>("status"));
        }

        [Fact]
        public void UnknownHandlerOrRouteOrMethod_Answer404()
        {
            // No server is needed: the 404 answers depend only on routing.
            using var run = new AppRun(startServer: false);

            Assert.Equal(404, run.Page("get", "http://nowhere/ui").Value<int>("status"));
            Assert.Equal(404, run.Page("get", "http://fhh/nothing").Value<int>("status"));
            // Here the scope and route exist, but "delete" is not a supported method, which also
            // gives 404.
            Assert.Equal(404, run.Page("delete", "http://fhh/ui").Value<int>("status"));
        }

        [Fact]
        public void UiRoute_AnswersEmptyObjectWhereNoUiJsonIsEmbedded()
        {
            using var run = new AppRun(startServer: false);

            foreach (var scope in new[] { "tormenex", "fhh", "renvivex", "hhw", "projects" })
            {
                Assert.Equal(new JObject(), run.Call("get", $"http://{scope}/ui"));
            }
        }
    }
}
