/*
 * Android implementation of the app host. Initialize must run before any AndroidHost is
 * constructed, because the constructor copies the config stored there and DataDirectory reads the
 * stored application.
 */
using Android.App;
using Microsoft.Maui.Networking;

namespace BrateVik.Mobile.Core.Droid
{
    /// <summary>
    /// The Android platform: the app's files folder and the phone's connectivity.
    /// </summary>
    public class AndroidHost : AppHost
    {
        private static Application application;
        private static AppConfig initialConfig;

        public AndroidHost()
        {
            AppConfig = initialConfig;
        }

        public static void Initialize(Application context, AppConfig appConfig)
        {
            application = context;
            initialConfig = appConfig;
        }

        /// <summary>
        /// Every access level short of full internet, including constrained, local-only or unknown,
        /// counts as offline.
        /// </summary>
        public override bool IsOffline => Connectivity.NetworkAccess != NetworkAccess.Internet;

        public override string DataDirectory => application.FilesDir.AbsolutePath;
    }
}
