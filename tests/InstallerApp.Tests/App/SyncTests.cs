using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using SQLite;
using Xunit;
using static InstallerApp.Tests.App.SyncAssert;

namespace InstallerApp.Tests.App
{
    /// <summary>
    /// clients-service and projects-service: the local buffer per signed-in user and its sync with the
    /// services server stand-in. Create, update and delete sync with required; a plain "all" within
    /// 10 s of a sync does not ask the server again, "required=true" does.
    /// </summary>
    [Collection("App")]
    public class SyncTests
    {
        private const string Clients = "http://clients-service/";
        private const string Projects = "http://projects-service/";

        private static string CreateClient(AppRun run, string firstName) =>
            (string)run.Call("post", Clients + "create", new { firstName })["id"];

        private static string CreateProject(AppRun run, string name, string scope = "fhh", string clientId = "c1") =>
            (string)run.Call("post", Projects + "create", new { name, scope, clientId })["id"];

        // --- the jobs, one each ---

        [Fact]
        public void ClientCreate_TakesServerIdAfterSync()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);

            var created = run.Call("post", Clients + "create", new { firstName = "A" });

            Assert.DoesNotContain("L_", (string)created["id"]);
            Assert.Equal("A", (string)other.Find("clients", (string)created["id"])["firstName"]);
        }

        [Fact]
        public void ClientUpdate_WithoutUpdateData_KeepsStoredDataProperty()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var id = (string)run.Call("post", Clients + "create", new { firstName = "A", data = new { note = "kept" } })["id"];

            var updated = run.Call("post", Clients + "update", new { id, firstName = "B", data = new { note = "new" } });

            Assert.Equal("B", (string)updated["firstName"]);
            Assert.Equal("kept", (string)updated["data"]["note"]);
            Assert.Equal("kept", (string)other.Find("clients", id)["data"]["note"]);
        }

        [Fact]
        public void ClientUpdate_WithUpdateData_ReplacesDataProperty()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var id = (string)run.Call("post", Clients + "create", new { firstName = "A", data = new { note = "old" } })["id"];

            var updated = run.Call("post", Clients + "update?updateData=true", new { id, firstName = "A", data = new { note = "new" } });

            Assert.Equal("new", (string)updated["data"]["note"]);
            Assert.Equal("new", (string)other.Find("clients", id)["data"]["note"]);
        }

        [Fact]
        public void ClientGet_AnswersTheEntry()
        {
            using var run = new AppRun();
            var id = CreateClient(run, "A");

            Assert.Equal("A", (string)run.Call("get", Clients + "get?id=" + id)["firstName"]);
        }

        [Fact]
        public void ClientAll_ListsEveryEntryWithCount()
        {
            using var run = new AppRun();
            var a = CreateClient(run, "A");
            var b = CreateClient(run, "B");

            var all = run.Call("get", Clients + "all");

            Assert.Equal(new[] { a, b }, Ids(all).OrderBy(x => x == b));
            Assert.Equal(2, (int)all["count"]);
        }

        [Fact]
        public void ClientAllCount_CountsTheEntries()
        {
            using var run = new AppRun();
            CreateClient(run, "A");
            CreateClient(run, "B");

            Assert.Equal(2, (int)run.Call("get", Clients + "all/count"));
        }

        [Fact]
        public void ClientDelete_RemovesItHereAndOnTheServer()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var a = CreateClient(run, "A");
            var b = CreateClient(run, "B");

            Assert.True((bool)run.Call("post", Clients + "delete", new { ids = new[] { a } }));

            Assert.Equal(new[] { b }, Ids(run.Call("get", Clients + "all")));
            Assert.Null(other.Find("clients", a));
        }

        [Fact]
        public void ProjectCreate_TakesServerIdAndKeepsScopeAndClient()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);

            var id = CreateProject(run, "P", "hhw", "c7");

            Assert.DoesNotContain("L_", id);
            var remote = other.Find("projects", id);
            Assert.Equal(("hhw", "c7"), ((string)remote["scope"], (string)remote["clientId"]));
        }

        [Fact]
        public void ProjectAll_FiltersByScopeAndClientId()
        {
            using var run = new AppRun();
            var p1 = CreateProject(run, "P1", "fhh", "c1");
            var p2 = CreateProject(run, "P2", "fhh", "c2");
            var p3 = CreateProject(run, "P3", "hhw", "c1");

            Assert.Equal(new[] { p1, p2 }, Ids(run.Call("get", Projects + "all?scope=fhh")).OrderBy(x => x == p2));
            Assert.Equal(new[] { p1, p3 }, Ids(run.Call("get", Projects + "all?clientId=c1")).OrderBy(x => x == p3));
            Assert.Equal(new[] { p1 }, Ids(run.Call("get", Projects + "all?scope=fhh&clientId=c1")));
        }

        [Fact]
        public void ProjectAllCount_CountsWithTheFilter()
        {
            using var run = new AppRun();
            CreateProject(run, "P1", "fhh");
            CreateProject(run, "P2", "hhw");

            Assert.Equal(1, (int)run.Call("get", Projects + "all/count?scope=hhw"));
        }

        [Fact]
        public void ProjectUpdate_MovesItToTheNewScope()
        {
            using var run = new AppRun();
            var id = CreateProject(run, "P", "fhh");

            run.Call("post", Projects + "update", new { id, name = "P", scope = "hhw", clientId = "c1" });

            Assert.Empty(Ids(run.Call("get", Projects + "all?scope=fhh")));
            Assert.Equal(new[] { id }, Ids(run.Call("get", Projects + "all?scope=hhw")));
        }

        [Fact]
        public void ProjectGet_AnswersTheEntry()
        {
            using var run = new AppRun();
            var id = CreateProject(run, "P");

            Assert.Equal("P", (string)run.Call("get", Projects + "get?id=" + id)["name"]);
        }

        [Fact]
        public void ProjectDelete_RemovesItHereAndOnTheServer()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var id = CreateProject(run, "P");

            run.Call("post", Projects + "delete", new { ids = new[] { id } });

            Assert.Equal(0, (int)run.Call("get", Projects + "all/count"));
            Assert.Empty(other.All("projects"));
        }

        // --- sync both ways ---

        [Fact]
        public void OtherDevicesUpdate_ArrivesOnRequiredSync_AndThePageIsTold()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var id = CreateClient(run, "A");

            other.Post("clients/update", new { id, firstName = "Changed" });
            var answer = run.Page("get", Clients + "all?required=true");

            Assert.Equal("Changed", (string)answer["data"]["data"][0]["firstName"]);
            Assert.Contains($"items-updated\", {{ detail: {{\"ids\":[\"{id}\"]}}", run.Output.ToString());
        }

        [Fact]
        public void PlainAll_WithinTheOptionalSyncWindow_DoesNotAskTheServer()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var mine = CreateClient(run, "A");
            var theirs = (string)other.Post("clients/create", new { firstName = "B" })["id"];

            Assert.Equal(new[] { mine }, Ids(run.Call("get", Clients + "all")));
            Assert.Contains(theirs, Ids(run.Call("get", Clients + "all?required=true")));
        }

        [Fact]
        public void OtherDevicesDelete_RemovesTheEntry_AndThePageIsTold()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var a = CreateClient(run, "A");
            var b = CreateClient(run, "B");

            other.Post("clients/delete", new { ids = new[] { a } });

            Assert.Equal(new[] { b }, Ids(run.Call("get", Clients + "all?required=true")));
            Assert.Equal(new[] { a }, MessageIds(run.Js, "native.host.http.clients-service.items-deleted"));
        }

        /// <summary>An entry of this device that the other device then changed on the server.</summary>
        private static string ChangedOnBothSides(AppRun run, OtherDevice other)
        {
            var id = CreateClient(run, "Mine");
            other.Post("clients/update", new { id, firstName = "Theirs" });
            return id;
        }

        [Fact]
        public void Conflict_WithoutOverwriteData_Answers409AndTheServerKeepsItsVersion()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var id = ChangedOnBothSides(run, other);

            var answer = run.Page("post", Clients + "update", new { id, firstName = "Local" });

            Assert.Equal(409, (int)answer["status"]);
            Assert.Equal("Theirs", (string)other.Find("clients", id)["firstName"]);
        }

        [Fact]
        public void Conflict_OverwriteDataTrue_KeepsTheLocalVersion()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var id = ChangedOnBothSides(run, other);

            var updated = run.Call("post", Clients + "update?overwriteData=true", new { id, firstName = "Local" });

            Assert.Equal("Local", (string)updated["firstName"]);
            Assert.Equal("Local", (string)other.Find("clients", id)["firstName"]);
        }

        [Fact]
        public void Conflict_OverwriteDataFalse_KeepsTheRemoteVersion()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var id = ChangedOnBothSides(run, other);

            var updated = run.Call("post", Clients + "update?overwriteData=false", new { id, firstName = "Local" });

            Assert.Equal("Theirs", (string)updated["firstName"]);
            Assert.Equal("Theirs", (string)other.Find("clients", id)["firstName"]);
            Assert.Equal(new[] { id }, MessageIds(run.Js, "native.host.http.clients-service.items-updated"));
        }

        [Fact]
        public void ProjectsSync_SyncsTheClientsFirst()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var client = (string)other.Post("clients/create", new { firstName = "B" })["id"];
            var project = (string)other.Post("projects/create", new { name = "P", scope = "fhh", clientId = client })["id"];

            Assert.Equal(new[] { project }, Ids(run.Call("get", Projects + "all?clientId=" + client + "&required=true")));

            Assert.Equal(new[] { "native.host.http.clients-service.items-updated", "native.host.http.projects-service.items-updated" },
                run.Js.Messages.Select(m => m.Name));
            Assert.Equal(new[] { client }, Ids(run.Call("get", Clients + "all")));
        }

        [Fact]
        public void DeletingAClient_DeletesItsProjects()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            var client = CreateClient(run, "A");
            CreateProject(run, "Theirs", clientId: client);
            var kept = CreateProject(run, "Other client's", clientId: "c2");

            run.Call("post", Clients + "delete", new { ids = new[] { client } });

            Assert.Equal(new[] { kept }, Ids(run.Call("get", Projects + "all?required=true")));
            Assert.Equal(new[] { kept }, other.All("projects").Select(p => (string)p["id"]));
        }

        // --- harmless mistakes ---

        [Fact]
        public void NobodySignedIn_Answers401()
        {
            using var run = new AppRun();
            run.User = null;

            Assert.Equal(401, (int)run.Page("get", Clients + "all")["status"]);
        }

        [Fact]
        public void UpdateWithoutId_Answers400()
        {
            using var run = new AppRun();

            Assert.Equal(HttpStatusCode.BadRequest, AppRun.StatusOf(() => run.Call("post", Clients + "update", new { firstName = "A" })));
        }

        [Fact]
        public void DeleteWithoutIds_Answers400()
        {
            using var run = new AppRun();

            Assert.Equal(HttpStatusCode.BadRequest, AppRun.StatusOf(() => run.Call("post", Projects + "delete", new { ids = new string[0] })));
        }

        [Fact]
        public void ServerDown_CreateIsKeptLocally_AndReachesTheServerOnceItIsUp()
        {
            using var run = new AppRun();
            using var other = new OtherDevice(run);
            run.StopServer();

            Assert.Equal(HttpStatusCode.InternalServerError, AppRun.StatusOf(() => run.Call("post", Clients + "create", new { firstName = "A" })));
            Assert.StartsWith("L_", Ids(run.Call("get", Clients + "all")).Single());

            run.StartServer();
            var id = Ids(run.Call("get", Clients + "all?required=true")).Single();

            Assert.DoesNotContain("L_", id);
            Assert.Equal("A", (string)other.Find("clients", id)["firstName"]);
        }

        [Fact]
        public void ServerDown_CreatedUpdatedAndDeletedHere_IsNotSentOnceItIsUp()
        {
            using var run = new AppRun();
            run.StopServer();
            AppRun.StatusOf(() => run.Call("post", Clients + "create", new { firstName = "A" }));
            var id = Ids(run.Call("get", Clients + "all")).Single();
            AppRun.StatusOf(() => run.Call("post", Clients + "update", new { id, firstName = "B" }));
            AppRun.StatusOf(() => run.Call("post", Clients + "delete", new { ids = new[] { id } }));

            run.StartServer();

            Assert.Empty(Ids(run.Call("get", Clients + "all?required=true")));
            Assert.DoesNotContain("clients/delete", run.Output.ToString());
        }

        [Fact]
        public void StoredTextThatDoesNotParse_IsKeptWhenTheEntryIsSavedAgain()
        {
            using var run = new AppRun();
            var id = CreateClient(run, "A");
            using var db = new SQLiteConnection(Path.Combine(run.DeviceDir, "files", "clients-service", "clients-service.db"));
            db.Execute("UPDATE Clients SET DataJson = ?", "{ \"firstName\": \"A\", broken");
            run.StopServer();

            AppRun.StatusOf(() => run.Call("post", Clients + "delete", new { ids = new[] { id } }));

            Assert.Equal("{ \"firstName\": \"A\", broken", db.ExecuteScalar<string>("SELECT DataJson FROM Clients"));
        }
    }
}
