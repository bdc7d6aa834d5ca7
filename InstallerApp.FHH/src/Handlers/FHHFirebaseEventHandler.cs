/*
 * Registers the shared Firebase analytics handler under the "fhh" scope, reading its resources
 * from this module's embedded provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.FHH.Handlers
{
    [HandlerAttribute("analytics", ModuleConstants.SCOPE)]
    public class FHHFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => ModuleConstants.SCOPE;
        public override EmbeddedResourceProvider Providers => FHHModule.Providers;
    }
}
