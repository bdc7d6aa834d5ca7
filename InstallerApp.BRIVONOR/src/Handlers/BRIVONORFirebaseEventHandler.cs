using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.BRIVONOR.Handlers
{
    /// <summary>
    /// The attribute scope string must match BRIVONORModule.Scope, since the handler's Scope
    /// property returns that constant.
    /// </summary>
    [Handler("analytics", "brivonor")]
    public class BRIVONORFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => BRIVONORModule.Scope;

        public override EmbeddedResourceProvider Providers => BRIVONORModule.Providers;
    }
}
