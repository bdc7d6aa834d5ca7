/*
 * Binds the base Firebase analytics handler to the hhw scope and embedded resources, tagged with
 * the analytics and hhw handler attribute.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.HHW.Handlers
{
    [Handler("analytics", "hhw")]
    public class HHWFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope 
            => HHWModule.Scope;
        public override EmbeddedResourceProvider Providers
            => HHWModule.Providers;
    }
}
