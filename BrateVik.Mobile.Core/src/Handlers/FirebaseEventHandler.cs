/*
 * A route handler that forwards analytics events from the page, tagging each with the handler's
 * scope.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrateVik.Mobile.Core.Models;
using Firebase.Analytics;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Handlers
{
    /// <summary>
    /// Hands the page's analytics events, with the scope, to the analytics service.
    /// </summary>
    public abstract class FirebaseEventHandler : HandlerBase
    {
        [Route("log-event", "get", "post")]
        public Task<JToken> LogEvent(HttpRequestDataModel request)
        {
            var name = request.Data?.Value<string>("name");
            // Missing data or a missing parameters entry gives an empty parameter set, and a
            // missing name is passed on as null.
            var parameters = request.Data?["parameters"]?.ToObject<Dictionary<string, object>>() ?? new Dictionary<string, object>();
            FirebaseAnalytics.LogEvent(Scope, name, parameters);
            return Task.FromResult<JToken>(true);
        }
    }
}
