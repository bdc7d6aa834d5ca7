using System.Collections.Generic;
using Auth0.OidcClient;
using Xunit;

namespace InstallerApp.Tests.App
{
    [Collection("App")]
    public class DeepLinkTests
    {
        private const string Navigate = "native.host.navigate";

        [Fact]
        public void LaunchLink_NavigatesThePageToItsPathAndQuery()
        {
            using var run = new AppRun(startServer: false, link: "installerapp://open/projects?id=7");

            Assert.Contains($"CustomEvent(\"{Navigate}\", {{ detail: {{\"route\":\"/projects?id=7\"}} }})", run.Output.ToString());
        }

        [Fact]
        public void NewIntent_NavigatesOnlyForTheAppsHostOrScheme()
        {
            using var run = new AppRun(startServer: false);

            run.Device.OpenLink("https://installer-app.example/spa/clients?x=1");
            run.Device.OpenLink("https://foreign.example/evil");
            run.Device.OpenLink("ftp://elsewhere/file");
            run.Device.OpenLink("not a link");

            var output = run.Output.ToString();
            Assert.Contains("{\"route\":\"/spa/clients?x=1\"}", output);
            Assert.DoesNotContain("evil", output.Replace("SIGN-IN CALLBACK https://foreign.example/evil", ""));
            Assert.DoesNotContain("/file", output.Replace("SIGN-IN CALLBACK ftp://elsewhere/file", ""));
        }

        [Fact]
        public void EmptyLaunchLink_IsIgnored()
        {
            using var run = new AppRun(startServer: false, link: "");

            Assert.DoesNotContain(Navigate, run.Output.ToString());
        }

        [Fact]
        public void SignInCallback_ReachesTheMediator_AtLaunchAndLater()
        {
            var received = new List<string>();
            void Receive(string message) => received.Add(message);
            ActivityMediator.Instance.ActivityMessageReceived += Receive;
            try
            {
                const string callback = "installerapp.auth://login.installer-app.example/android/installerapp/callback?code=1";
                using (new AppRun(startServer: false, link: callback))
                {
                }
                Assert.Equal(new[] { callback }, received);

                using var run = new AppRun(startServer: false, link: "installerapp://open/home");
                Assert.Single(received);
                run.Device.OpenLink(callback + "2");
                Assert.Equal(callback + "2", received[^1]);
            }
            finally
            {
                ActivityMediator.Instance.ActivityMessageReceived -= Receive;
            }
        }
    }
}
