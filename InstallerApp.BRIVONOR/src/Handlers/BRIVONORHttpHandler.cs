using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.BRIVONOR.Handlers
{
    /// <summary>
    /// The scope string here must stay equal to BRIVONORModule.Scope, which the Scope property
    /// returns.
    /// </summary>
    [Handler("http", "brivonor")]
    public class BRIVONORHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => BRIVONORModule.Providers;

        public override string Scope => BRIVONORModule.Scope;
    }
}
