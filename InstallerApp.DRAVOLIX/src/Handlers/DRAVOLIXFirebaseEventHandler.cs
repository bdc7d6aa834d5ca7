using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.DRAVOLIX.Handlers
{
    /// <summary>
    /// The attribute's scope and the Scope override both read DRAVOLIXModule.Scope, so the
    /// registration key and the handler's scope stay the same.
    /// </summary>
    [Handler("analytics", DRAVOLIXModule.Scope)]
    public class DRAVOLIXFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => DRAVOLIXModule.Scope;
        public override EmbeddedResourceProvider Providers => DRAVOLIXModule.Providers;
    }
}
