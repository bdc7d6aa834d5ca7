/*
 * Registers a store handler under the dravolix scope, giving the StoreHandler base this module's
 * resource provider and scope.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.DRAVOLIX.Handlers
{
    [Handler("store", DRAVOLIXModule.Scope)]
    public class DRAVOLIXStoreHandler : StoreHandler
    {
        public override string Scope => DRAVOLIXModule.Scope;
        public override EmbeddedResourceProvider Providers => DRAVOLIXModule.Providers;
    }
}
