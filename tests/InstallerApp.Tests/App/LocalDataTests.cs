/*
 * Tests that the fhh and hhw routes answer from SQLite reference files (fhh.db, hhw.db). The tests
 * write these files into the run's DataDir for the server, or straight into the device's local
 * copy. The app keeps a copy under DeviceDir and downloads one from the server when it has none or
 * its copy is refused. A server file is also refused, with 503, when the check fails, and then
 * nothing is kept. Call hands back the answer's data and fails on an error status. Page returns
 * the web view's wrapper, with status and either data or error.
 */
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace InstallerApp.Tests.App
{
    /// <summary>
    /// The fhh and hhw routes, answered from the reference data file the app downloads from the
    /// services server into its own storage.
    /// </summary>
    [Collection("App")]
    public class LocalDataTests
    {
        /// <summary>
        /// These keys match the one manifold row and the first pipe-type row that
        /// ReferenceData.WriteFhh writes, so every report test finds them.
        /// </summary>
        private const string ReportQuery = "manifoldKey=fhf&pipeTypeKey=pe-x-16x2";

        /// <summary>
        /// The server's files are written in beforeStart, so they exist before the app starts,
        /// while the device still has no local copy.
        /// </summary>
        private static AppRun WithServerData() => new AppRun(beforeStart: r =>
        {
            ReferenceData.WriteFhh(Path.Combine(r.DataDir, "fhh.db"));
            ReferenceData.WriteHhw(Path.Combine(r.DataDir, "hhw.db"));
        });

        /// <summary>
        /// For example, scope "fhh" gives DeviceDir/files/fhh/fhh.db.
        /// </summary>
        private static string LocalFile(AppRun run, string scope) => Path.Combine(run.DeviceDir, "files", scope, scope + ".db");

        [Fact]
        public void RoomProperties_KnownCountry_AndUnknownFallingBackToGlobal()
        {
            using var run = WithServerData();

            var dk = run.Call("get", "http://fhh/room-properties?countryIso=dk");
            // "dk" has its own rows in WriteFhh: heat loss 70 and offset 4.
            Assert.Equal(new[] { 70 }, dk["heatLossValues"].Select(h => h.Value<int>("heatLoss")));
            Assert.Equal(4, dk.Value<int>("heatLossOffset"));
            Assert.Equal("fhf", dk["manifolds"][0].Value<string>("key"));
            Assert.Equal(new[] { "tile", "wood" }, dk["flooringTypes"].Values<string>());

            // There is no "se" country row, so the answer falls back to the "global" row: heat
            // loss 80 and offset 2.
            var unknown = run.Call("get", "http://fhh/room-properties?countryIso=se");
            Assert.Equal(new[] { 80 }, unknown["heatLossValues"].Select(h => h.Value<int>("heatLoss")));
            Assert.Equal(2, unknown.Value<int>("heatLossOffset"));
        }

        [Fact]
        public void ReportGenerationData_OneRoom()
        {
            using var run = WithServerData();

            var data = run.Call("get", $"http://fhh/report-generation-data?{ReportQuery}&flooringTypeKey=wood");

            Assert.Equal("fhf", data["manifold"].Value<string>("key"));
            Assert.Equal("pe-x-16x2", data["pipeType"].Value<string>("key"));
            // 0.13 is wood's conductivity. Only the kv correction of pipe type id 1 (pe-x-16x2,
            // value 0.5) is returned; the 0.7 row belongs to id 2.
            Assert.Equal(0.13, data["flooringType"].Value<double>("thermalConductivity"));
            Assert.Equal(new[] { 0.5 }, data["kvCorrections"].Select(k => k.Value<double>("correctionValue")));
            Assert.Single(data["presettings"]);
        }

        [Fact]
        public void RoomsReportGenerationData_SeveralFloorings_ThroughTheWebView()
        {
            using var run = WithServerData();

            // Page goes through the web view, so the result wraps status and data instead of being
            // the data itself.
            var answer = run.Page("get", $"http://fhh/rooms-report-generation-data?{ReportQuery}&flooringTypeKeys=tile,wood");

            Assert.Equal(200, answer.Value<int>("status"));
            // flooringTypeKeys is comma-separated, and both floorings come back in the order the
            // rows are stored.
            Assert.Equal(new[] { "tile", "wood" }, answer["data"]["flooringTypes"].Select(f => f.Value<string>("key")));
            Assert.Equal("fhf", answer["data"]["manifold"].Value<string>("key"));
        }

        [Fact]
        public void HhwConfig_CountryCategories_ElseTheDefaultCategories()
        {
            using var run = WithServerData();

            var dk = run.Page("get", "http://hhw/config?countryIso=dk");
            Assert.Equal(200, dk.Value<int>("status"));
            var category = Assert.Single(dk["data"]["categories"]);
            Assert.Equal(("cat-dk", "mat"), (category.Value<string>("categoryId"), category.Value<string>("productType")));
            Assert.Equal(new[] { "mats", "cables" }, dk["data"]["allowedProductLines"].Values<string>());
            Assert.Equal(new[] { "cat-cables" }, dk["data"]["categorySuggestionMap"]["cat-mats"].Values<string>());

            // "se" has no country-category row, so the categories come from the configurations.
            // Only the "mats" configuration has a DefaultCategory, which gives a single category
            // with no productType.
            var other = run.Call("get", "http://hhw/config?countryIso=se");
            category = Assert.Single(other["categories"]);
            Assert.Equal("cat-mats", category.Value<string>("categoryId"));
            Assert.Null(category.Value<string>("productType"));
        }

        [Fact]
        public void UnknownManifoldPipeTypeOrFlooring_Answer400NamingIt()
        {
            using var run = WithServerData();

            // Each URL holds exactly one unknown key (or key list), and the 400 error text must
            // contain it verbatim.
            void Expect400(string url, string named)
            {
                var answer = run.Page("get", url);
                Assert.Equal(400, answer.Value<int>("status"));
                Assert.Contains(named, answer.Value<string>("error"));
            }

            Expect400("http://fhh/report-generation-data?manifoldKey=xyz&pipeTypeKey=pe-x-16x2&flooringTypeKey=tile", "xyz");
            Expect400("http://fhh/report-generation-data?manifoldKey=fhf&pipeTypeKey=copper&flooringTypeKey=tile", "copper");
            Expect400($"http://fhh/report-generation-data?{ReportQuery}&flooringTypeKey=stone", "stone");
            // For the rooms route the whole comma-joined list "stone,slate" appears in the error.
            Expect400($"http://fhh/rooms-report-generation-data?{ReportQuery}&flooringTypeKeys=stone,slate", "stone,slate");
        }

        [Fact]
        public void MissingLocalFile_IsDownloadedAndKept()
        {
            using var run = WithServerData();
            Assert.False(File.Exists(LocalFile(run, "fhh")));

            // This first request finds no local copy and downloads it from the server.
            run.Call("get", "http://fhh/room-properties?countryIso=dk");
            Assert.True(File.Exists(LocalFile(run, "fhh")));

            // With the server stopped, the later request can only be answered from the copy kept
            // at the first request.
            run.StopServer();
            Assert.Equal("wood", run.Call("get", $"http://fhh/report-generation-data?{ReportQuery}&flooringTypeKey=wood")["flooringType"].Value<string>("key"));
        }

        [Fact]
        public void InvalidServerFile_Refused503_NoLocalFileKept()
        {
            // withPresettings: false leaves the presetting table empty, and the app refuses such a
            // file with 503.
            using var run = new AppRun(beforeStart: r => ReferenceData.WriteFhh(Path.Combine(r.DataDir, "fhh.db"), withPresettings: false));

            Assert.Equal(HttpStatusCode.ServiceUnavailable, AppRun.StatusOf(() => run.Call("get", "http://fhh/room-properties?countryIso=dk")));
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(LocalFile(run, "fhh"))));

            // After the server file is rewritten in full, the next request downloads it again and
            // succeeds, so the earlier refusal is not remembered.
            ReferenceData.WriteFhh(Path.Combine(run.DataDir, "fhh.db"));
            Assert.Equal(4, run.Call("get", "http://fhh/room-properties?countryIso=dk").Value<int>("heatLossOffset"));
        }

        [Fact]
        public void ValidLocalFile_UsedWithoutTheServer()
        {
            // With no server running, the hhw copy written straight into the device folder must be
            // enough to answer.
            using var run = new AppRun(startServer: false, beforeStart: r => ReferenceData.WriteHhw(LocalFile(r, "hhw")));

            Assert.Equal("cat-dk", run.Call("get", "http://hhw/config?countryIso=dk")["categories"][0].Value<string>("categoryId"));
        }

        [Fact]
        public void InvalidLocalFile_ReplacedByTheServerFile()
        {
            using var run = WithServerData();
            // The local copy lacks presettings. The single presetting expected below can only come
            // from the server file, which replaced it.
            ReferenceData.WriteFhh(LocalFile(run, "fhh"), withPresettings: false);

            Assert.Single(run.Call("get", $"http://fhh/report-generation-data?{ReportQuery}&flooringTypeKey=tile")["presettings"]);
        }

        [Fact]
        public void ServerDown_NoLocalFile_Answers503()
        {
            using var run = new AppRun(startServer: false);

            Assert.Equal(503, run.Page("get", "http://hhw/config?countryIso=dk").Value<int>("status"));
            // A failed fetch with no server leaves no local file behind.
            Assert.False(File.Exists(LocalFile(run, "hhw")));
        }
    }
}
