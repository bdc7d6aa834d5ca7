using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.ElmeTro.Handlers
{
    /// <summary>
    /// The attribute and Scope both use ElmeTroModule.Scope, so the registration key and runtime
    /// scope agree.
    /// </summary>
    [Handler("analytics", ElmeTroModule.Scope)]
    public class ElmeTroFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => ElmeTroModule.Scope;

        public override EmbeddedResourceProvider Providers => ElmeTroModule.Providers;
    }
}
