using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;

namespace InstallerApp.TORMENEX.Handlers
{
    /// <summary>
    /// Registered under the "analytics" key for this scope; the scope string must match
    /// TORMENEXModule.Scope.
    /// </summary>
    [Handler("analytics", TORMENEXModule.Scope)]
    public class TORMENEXFirebaseEventHandler : FirebaseEventHandler
    {
		public override string Scope => TORMENEXModule.Scope;
		public override EmbeddedResourceProvider Providers => TORMENEXModule.Providers;
	}

	
}
