/*
 * Extends AppConfig with three settable values: a token string, an auth configuration and a
 * profile SPA domain.
 */
using BrateVik.Mobile.Core;
using BrateVik.Mobile.DIP;

namespace InstallerApp
{
    public class InstallerAppConfig : AppConfig
    {
        public string BrateVikInstabugToken { get; set; }

        public BrateVikAuthConfig AuthConfig { get; set; }

        public string DIPProfileSpaDomain { get; set; }
    }
}
