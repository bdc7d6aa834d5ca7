/*
 * Tags the HTTP handler with the hex-finder scope and supplies the module's scope name and shared
 * resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.HEX.Handlers
{
    [Handler("http", HEXModule.Scope)]
    public class HEXHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => HEXModule.Providers;

        public override string Scope => HEXModule.Scope;
    }
}
