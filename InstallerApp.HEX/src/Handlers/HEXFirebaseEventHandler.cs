/*
 * Marks the analytics event handler for the hex-finder scope and gives its base class this
 * module's scope name and shared resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using InstallerApp.HEX;
using Autofac;

namespace InstallerApp.HEX.Handlers
{
    [Handler("analytics", HEXModule.Scope)]
    public class HEXFirebaseEventHandler : FirebaseEventHandler
    {
        public override EmbeddedResourceProvider Providers => HEXModule.Providers;

        public override string Scope => HEXModule.Scope;
    }
}
