/*
 * Registers a store handler for the renvivex scope. Beyond the base StoreHandler, it only supplies
 * the module's scope and shared resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json.Linq;

namespace InstallerApp.RENVIVEX.Handlers
{
	[BrateVik.Mobile.Core.Handlers.Handler("store", "renvivex")]
    public class RENVIVEXStoreHandler : StoreHandler
    {
        public override string Scope => ModuleConstants.SCOPE;
        public override EmbeddedResourceProvider Providers => RENVIVEXModule.Providers;
    }
}
