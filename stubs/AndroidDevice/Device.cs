// Stand-in for the phone: Android cannot run here. It reads the app's [Application] and its
// MainLauncher [Activity] as Android reads the manifest, creates and starts them (with an optional
// deep link as the launch intent), then takes lines as the page would send them:
//   GET|POST <url> [json]   a request through the page's nativeHost, printing its answer
//   intent <url>            a link opened while the app runs (OnNewIntent)
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace AndroidDevice
{
    public class Device
    {
        private Device(Application application, Activity activity)
        {
            Application = application;
            Activity = activity;
        }

        public Application Application { get; }

        public Activity Activity { get; }

        public static Device Start(Assembly app, string link = null)
        {
            var applicationType = app.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var activityType = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var application = Application.Start(applicationType);
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.PerformCreate(string.IsNullOrEmpty(link) ? new Intent("android.intent.action.MAIN") : ToIntent(link));
            return new Device(application, activity);
        }

        /// <summary>
        /// A request of the page: the nativeHost's answer, { status, data } or { status, error }.
        /// </summary>
        public string Request(string method, string url, string body = null)
        {
            var nativeHost = Activity.ContentView.JavascriptInterfaces["nativeHost"];
            return (string)nativeHost.GetType().GetMethod("Request").Invoke(nativeHost, new object[] { url, method, body });
        }

        public void OpenLink(string link) => Activity.PerformNewIntent(ToIntent(link));

        /// <summary>
        /// Carries out one typed line and answers what it printed, or null.
        /// </summary>
        public string Handle(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            switch (parts[0].ToUpperInvariant())
            {
                case "GET":
                case "POST":
                    if (parts.Length < 2) return "usage: GET|POST <url> [json]";
                    return Request(parts[0].ToLowerInvariant(), parts[1], parts.Length > 2 ? parts[2] : null);
                case "INTENT":
                    OpenLink(parts.Length > 1 ? line.Trim().Substring(parts[0].Length).Trim() : null);
                    return null;
                default:
                    return "usage: GET|POST <url> [json] | intent <url>";
            }
        }

        private static Intent ToIntent(string link) => new Intent(Intent.ActionView, link == null ? null : Android.Net.Uri.Parse(link));
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var device = Device.Start(Assembly.Load("InstallerApp.Droid"), args.FirstOrDefault());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var output = device.Handle(line);
                if (output != null) Console.WriteLine(output);
            }
        }
    }
}
