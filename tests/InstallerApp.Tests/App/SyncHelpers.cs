using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;

namespace InstallerApp.Tests.App
{
    /// <summary>Another device of the same user: talks to the services server directly.</summary>
    public sealed class OtherDevice : IDisposable
    {
        private readonly HttpClient http;

        public OtherDevice(AppRun run, string user = "anna")
        {
            http = new HttpClient { BaseAddress = new Uri(run.ServerUrl + "/global/services/") };
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", user);
        }

        /// <summary>POST clients/create, projects/update, ...: the server's answer.</summary>
        public JToken Post(string path, object body)
        {
            var content = new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json");
            return Read(http.PostAsync(path, content).GetAwaiter().GetResult());
        }

        /// <summary>The entries the server holds for "clients" or "projects".</summary>
        public JToken[] All(string service) => Read(http.GetAsync(service + "/all").GetAwaiter().GetResult())["data"].ToArray();

        public JToken Find(string service, string id) => All(service).SingleOrDefault(e => (string)e["id"] == id);

        private static JToken Read(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            return JToken.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        public void Dispose() => http.Dispose();
    }

    public static class SyncAssert
    {
        /// <summary>The ids of the entries an "all" answer lists.</summary>
        public static string[] Ids(JToken all) => all["data"].Select(e => (string)e["id"]).ToArray();

        /// <summary>The ids of the JS messages of that name sent to the page.</summary>
        public static string[] MessageIds(JsRecorder js, string name) =>
            js.Messages.Where(m => m.Name == name).SelectMany(m => m.Data["ids"].Values<string>()).ToArray();
    }
}
