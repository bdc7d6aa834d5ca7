/*
 * The platform abstraction the app reads its configuration, connectivity and storage root from;
 * the config holds the web app URL and the remote API host.
 */
namespace BrateVik.Mobile.Core
{
    /// <summary>
    /// The platform the app runs on.
    /// </summary>
    public abstract class AppHost
    {
        public AppConfig AppConfig { get; set; }

        public abstract bool IsOffline { get; }

        public abstract string DataDirectory { get; }
    }

    public class AppConfig
    {
        public string BrateVikWebAppBaseUrl { get; set; }

        public string BrateVikApiHost { get; set; }
    }
}
