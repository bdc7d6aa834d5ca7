/*
 * Tags the store handler with the hex-finder scope and gives its base the module's scope and
 * shared provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.HEX.Handlers
{
    [Handler("store", HEXModule.Scope)]
    public class HEXStoreHandler : StoreHandler
    {
        public override string Scope => HEXModule.Scope;

        public override EmbeddedResourceProvider Providers => HEXModule.Providers;
    }
}
