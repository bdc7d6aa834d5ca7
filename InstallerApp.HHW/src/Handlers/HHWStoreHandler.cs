/*
 * Binds the base store handler to the hhw scope and embedded resources, tagged with the store and
 * hhw handler attribute.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.HHW.Handlers
{
    [Handler("store", "hhw")]
    public class HHWStoreHandler : StoreHandler
    {
        public override string Scope
            => HHWModule.Scope;
        public override EmbeddedResourceProvider Providers
            => HHWModule.Providers;
    }
}
