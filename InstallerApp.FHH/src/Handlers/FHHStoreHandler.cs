/*
 * Registers the shared store handler under the "fhh" scope, using this module's embedded resource
 * provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.FHH.Handlers
{
    [Handler("store", ModuleConstants.SCOPE)]
    public class FHHStoreHandler : StoreHandler
    {
        public override string Scope => ModuleConstants.SCOPE;
        public override EmbeddedResourceProvider Providers => FHHModule.Providers;
    }
}
