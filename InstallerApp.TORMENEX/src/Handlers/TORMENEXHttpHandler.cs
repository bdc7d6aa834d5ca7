/*
 * Binds the "http" handler key to the tormenex scope, giving the base HttptHandler this module's
 * scope string and resource provider.
 */
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.TORMENEX.Handlers
{
    [Handler("http", TORMENEXModule.Scope)]
    public class TORMENEXHttpHandler : HttptHandler
    {

        public override EmbeddedResourceProvider Providers => TORMENEXModule.Providers;
        public override string Scope => TORMENEXModule.Scope;
    }


}
