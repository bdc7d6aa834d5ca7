// Stand-in for the Android API (Mono.Android) that the app's Droid code calls; Android cannot run
// here. The AndroidDevice stand-in plays the system that creates and starts these classes.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;

namespace Android.App
{
    public class Application : Context
    {
        protected Application(nint javaReference, JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// The running application.
        /// </summary>
        public static Context Context { get; private set; }

        public virtual void OnCreate()
        {
        }

        internal static Application Start(Type type)
        {
            var application = (Application)Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
            Context = application;
            application.OnCreate();
            return application;
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        /// <summary>
        /// Only stored here; on Android, setting it also turns the screen to that orientation.
        /// </summary>
        public ScreenOrientation RequestedOrientation { get; set; }

        internal WebView ContentView { get; private set; }

        public void SetContentView(WebView view) => ContentView = view;

        /// <summary>
        /// Empty here, so an override that never calls the base goes unnoticed, while Android
        /// throws SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void PerformCreate(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
            OnResume();
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }

        public bool UsesCleartextTraffic { get; set; }

        public bool ResizeableActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }

        public string DataPathPrefix { get; set; }

        public string[] DataHosts { get; set; }

        public string[] DataPathPrefixes { get; set; }

        public bool AutoVerify { get; set; }
    }
}
