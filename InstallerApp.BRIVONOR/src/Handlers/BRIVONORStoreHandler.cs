using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.BRIVONOR.Handlers
{
    /// <summary>
    /// Keep this scope string equal to BRIVONORModule.Scope, which the Scope property below returns.
    /// </summary>
    [Handler("store", "brivonor")]
    public class BRIVONORStoreHandler : StoreHandler
    {

        public override string Scope => BRIVONORModule.Scope;

        public override EmbeddedResourceProvider Providers => BRIVONORModule.Providers;

    }
}
