/*
 * A routed request as handlers see it: endpoint path, JSON body and query parameters, where
 * looking up an absent parameter gives null.
 */
using System.Collections.Generic;
using BrateVik.Mobile.Core.Extensions;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Models
{
    public class HttpRequestDataModel
    {
        public string Endpoint { get; set; }

        public JToken Data { get; set; }

        public Dictionary<string, string> QueryParams { get; set; } = new Dictionary<string, string>();

        public string GetQueryParam(string name) => QueryParams?.GetOrDefault(name, null);
    }
}
