/*
 * Registers a StoreHandler under the "store" key for the tormenex scope, supplying the module's
 * shared scope string and resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.TORMENEX.Handlers
{
    [Handler("store", TORMENEXModule.Scope)]
    public class TORMENEXStoreHandler : StoreHandler
    {
		public override string Scope => TORMENEXModule.Scope;
		public override EmbeddedResourceProvider Providers => TORMENEXModule.Providers;
	}
}
