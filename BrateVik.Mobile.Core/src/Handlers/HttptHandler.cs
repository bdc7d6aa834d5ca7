using System.Threading.Tasks;
using BrateVik.Mobile.Core.Models;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Handlers
{
    public abstract class HttptHandler : HandlerBase
    {
        /// <summary>
        /// The module's embedded ui.json, or an empty object where it embeds none.
        /// </summary>
        [Route("ui", "get", "post")]
        public virtual Task<JToken> UI(HttpRequestDataModel request)
        {
            return Task.FromResult(Providers.GetJson("ui.json") ?? new JObject());
        }
    }
}
