using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.RENVIVEX.Handlers
{
    /// <summary>
    /// The "renvivex" name in the attribute repeats ModuleConstants.SCOPE as a literal; both must
    /// stay equal for the handler to match its scope.
    /// </summary>
    [BrateVik.Mobile.Core.Handlers.Handler("analytics", "renvivex")]
    public class RENVIVEXFirebaseEventHandler : FirebaseEventHandler
    {
        public override string Scope => ModuleConstants.SCOPE;

        public override EmbeddedResourceProvider Providers => RENVIVEXModule.Providers;
    }
}
