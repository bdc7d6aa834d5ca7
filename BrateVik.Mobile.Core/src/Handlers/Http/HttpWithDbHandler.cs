/*
 * A base for handlers that keep a per-scope SQLite file in the scope's IO folder and call the
 * remote API. Each connection getter opens a new connection on every call. Send turns a route
 * request into an HTTP call under ApiScope, and maps failures to RouteHandlerException with a
 * status the bridge passes back to the page.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BrateVik.Core.Data;
using BrateVik.Mobile.Core.Models;
using Newtonsoft.Json.Linq;
using SQLite;

namespace BrateVik.Mobile.Core.Handlers.Http
{
    /// <summary>
    /// A handler with a SQLite file of its own, "&lt;Scope&gt;.db" in the scope's IO folder, and
    /// requests to the remote services under ApiScope.
    /// </summary>
    public abstract class HttpWithDbHandler : HttptHandler, ISQLiteDataProvider
    {
        /// <summary>
        /// One static client serves every instance unless a subclass overrides HttpClient.
        /// </summary>
        private static readonly HttpClient SharedHttpClient = new HttpClient();

        protected virtual HttpClient HttpClient => SharedHttpClient;

        public virtual string ApiScope => Scope;

        public virtual string GetDbFullFileName() => App.GetFilePath(App.GetIOScope(Scope), Scope + ".db");

        public virtual SQLiteConnection GetDbConnection() => new SQLiteConnection(GetDbFullFileName());

        public virtual SQLiteAsyncConnection GetAsyncDbConnection() => new SQLiteAsyncConnection(GetDbFullFileName());

        /// <summary>
        /// A trailing slash on the host is dropped, so host "H/", ApiScope "crm" and endpoint
        /// "clients" give "H/crm/clients".
        /// </summary>
        protected string GetApiUrl(string endpoint) => $"{App.Host.AppConfig.BrateVikApiHost.TrimEnd('/')}/{ApiScope}/{endpoint}";

        /// <summary>
        /// Sends the request to the remote services and answers their JSON. A non-success answer
        /// throws with its status and error body, a timeout with RequestTimeout, no connection with
        /// ServiceUnavailable.
        /// </summary>
        protected async Task<JToken> Send(string method, HttpRequestDataModel request)
        {
            // Query parameters with a null value are left out and the rest are percent-encoded, so
            // {a: "x y", b: null} gives "a=x%20y".
            var query = string.Join("&", (request.QueryParams ?? new()).Where(p => p.Value != null)
                .Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value)}"));
            var message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), GetApiUrl(request.Endpoint) + (query.Length > 0 ? "?" + query : ""));
            // Only POST carries a body; other methods do not send the data. A POST with no data
            // sends the JSON literal null.
            if (message.Method == HttpMethod.Post)
            {
                message.Content = new StringContent(request.Data?.ToString() ?? "null", Encoding.UTF8, "application/json");
            }

            HttpResponseMessage response;
            try
            {
                response = await HttpClient.SendAsync(message);
            }
            catch (TaskCanceledException e)
            {
                // A timeout surfaces from HttpClient as TaskCanceledException and is reported as
                // 408.
                throw new RouteHandlerException(HttpStatusCode.RequestTimeout, e.Message, e);
            }
            catch (HttpRequestException e)
            {
                // Transport failures, such as no connection, are reported as 503.
                throw new RouteHandlerException(HttpStatusCode.ServiceUnavailable, e.Message, e);
            }

            var body = await response.Content.ReadAsStringAsync();
            JToken json = null;
            try
            {
                // An empty body gives null. A body that is not JSON throws on a success answer. On
                // an error answer the parse failure is swallowed, and the error is raised without
                // a body.
                json = body.Length > 0 ? JToken.Parse(body) : null;
            }
            catch (Exception) when (!response.IsSuccessStatusCode)
            {
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new RouteHandlerException(response.StatusCode, $"{method} {request.Endpoint} answered {(int)response.StatusCode}")
                {
                    HandlerError = json
                };
            }
            return json;
        }
    }
}
