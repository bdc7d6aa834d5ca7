using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.ElmeTro.Handlers
{
    /// <summary>
    /// The attribute and Scope both use ElmeTroModule.Scope, so the registration key and runtime
    /// scope agree.
    /// </summary>
    [Handler("http", ElmeTroModule.Scope)]
    public class ElmeTroHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => ElmeTroModule.Providers;

        public override string Scope => ElmeTroModule.Scope;

    }
}
