/*
 * Registers a store handler for the installer-app scope, taking its embedded resources from the
 * app module's shared provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.Handlers
{
    [Handler("store", "installer-app")]
    public class InstallerAppStoreHandler : StoreHandler
    {
        public override string Scope => "installer-app";

        public override EmbeddedResourceProvider Providers
        {
            get => AppModule.Providers;
        }
    }
}
