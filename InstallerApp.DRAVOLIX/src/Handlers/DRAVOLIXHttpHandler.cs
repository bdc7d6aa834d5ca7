/*
 * Registers an HTTP handler under the dravolix scope, giving the HttptHandler base this module's
 * resource provider and scope.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.DRAVOLIX.Handlers
{
    [Handler("http", DRAVOLIXModule.Scope)]
    public class DRAVOLIXHttpHandler : HttptHandler
    {
        public override EmbeddedResourceProvider Providers => DRAVOLIXModule.Providers;
        public override string Scope => DRAVOLIXModule.Scope;
    }
}
