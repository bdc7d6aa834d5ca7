using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace InstallerApp.Tests.App
{
    [Collection("App")]
    public class StoreAndAnalyticsTests
    {
        [Fact]
        public void Store_SetThenGet_ReturnsTheValue()
        {
            const string scope = "installer-app";
            using var run = new AppRun(startServer: false);

            // The body is stored as JSON: an object here, and a plain number on the next line.
            run.Call("post", $"store://{scope}/set?key=settings", new { units = "metric" });
            run.Call("post", $"store://{scope}/set?key=other", 3);

            Assert.Equal("metric", run.Call("get", $"store://{scope}/get?key=settings").Value<string>("units"));
            Assert.Equal(3, run.Call("get", $"store://{scope}/get?key=other").Value<int>());
            Assert.Null(run.Call("get", $"store://{scope}/get?key=missing"));
        }

        [Fact]
        public void ProjectsStore_KeepsClientKeysAsFilesOfTheirOwn()
        {
            using var run = new AppRun(startServer: false);

            // A "client-" key is written as client-42.json, while "filter" goes into the shared
            // store.json.
            run.Call("post", "store://projects/set?key=client-42", new { name = "Anna" });
            run.Call("post", "store://projects/set?key=filter", "all");

            var folder = Path.Combine(run.DeviceDir, "files", "projects");
            Assert.Equal("Anna", JToken.Parse(File.ReadAllText(Path.Combine(folder, "client-42.json"))).Value<string>("name"));
            var store = JObject.Parse(File.ReadAllText(Path.Combine(folder, "store.json")));
            Assert.Equal("all", store.Value<string>("filter"));
            // The client entry is absent from store.json, yet the get below still finds it in its
            // own file.
            Assert.Null(store["client-42"]);
            Assert.Equal("Anna", run.Call("get", "store://projects/get?key=client-42").Value<string>("name"));
        }

        [Fact]
        public void LogEvent_ReachesAnalyticsWithTheScope()
        {
            using var run = new AppRun(startServer: false);
            // Analytics writes to Console.Error, so the stream is swapped for a StringWriter to
            // capture the line.
            var log = new StringWriter();
            var standardError = Console.Error;
            Console.SetError(log);
            try
            {
                var answer = run.Page("post", "analytics://hhw/log-event", new { name = "config-opened", parameters = new { country = "dk" } });
                Assert.Equal(200, answer.Value<int>("status"));
            }
            finally
            {
                // Restored in finally so that later tests get the real stream even when the assert
                // above fails.
                Console.SetError(standardError);
            }

            // The expected line has the form "ANALYTICS [scope] name {key=value}", with the
            // parameters object flattened.
            Assert.Contains("ANALYTICS [hhw] config-opened {country=dk}", log.ToString());
        }
    }
}
