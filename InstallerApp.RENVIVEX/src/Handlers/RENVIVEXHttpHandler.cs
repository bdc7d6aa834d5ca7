/*
 * Registers the renvivex HTTP handler and binds the base handler to this module's scope and shared
 * embedded-resource provider. Its UI response is an empty JSON object.
 */
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Providers;
using BrateVik.Mobile.Core.Models;
using Newtonsoft.Json.Linq;

namespace InstallerApp.RENVIVEX.Handlers
{
	[BrateVik.Mobile.Core.Handlers.Handler("http", "renvivex")]
	public class RENVIVEXHttpHandler : HttptHandler
	{
        public override EmbeddedResourceProvider Providers => RENVIVEXModule.Providers;
        public override string Scope => ModuleConstants.SCOPE;

        public override Task<JToken> UI(HttpRequestDataModel request)
        {
			// The anonymous object has no members, so it serializes to {}. Task.FromResult hands
			// it back already completed.
			return Task.FromResult(JToken.FromObject(new
			{
			}));
		}
    }
}
