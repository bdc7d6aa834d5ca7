using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using BrateVik.Core.Helpers;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BrateVik.Mobile.Core
{
    /// <summary>
    /// The running app: its host, its container of handlers, and the routing of the page's requests
    /// (scheme://scope/route?query) to them.
    /// </summary>
    public static class App
    {
        public static IContainer Container { get; private set; }

        public static AppHost Host { get; private set; }

        public static JsonSerializer CamelCaseJsonSerializer { get; } = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        });

        public static void Initialize(AppHost host, ContainerBuilder builder)
        {
            Host = host;
            Container = builder.Build();
        }

        /// <summary>
        /// The key a handler is registered under.
        /// </summary>
        public static string GetHandlerKey(string serverScheme, string scope) => $"{serverScheme}://{scope}".ToLowerInvariant();

        public static T GetRegisteredHandler<T>(string serverScheme, string scope)
        {
            return Container.TryResolveKeyed(GetHandlerKey(serverScheme, scope), typeof(HandlerBase), out var handler) ? (T)handler : default;
        }

        public static void LogInfo(string info) => Console.Error.WriteLine($"INFO {info}");

        public static void LogError(string error) => Console.Error.WriteLine($"ERROR {error}");

        public static void DebugOutput(Func<object> value)
        {
#if DEBUG
            LogInfo(JsonConvert.SerializeObject(value()));
#endif
        }

        public static string GetIOScope(string scope) => scope;

        public static string GetFilePath(string ioScope, string fileName)
        {
            var directory = Path.Combine(Host.DataDirectory, ioScope);
            IOHelper.CreateDirectoryIfNotExists(directory);
            return Path.Combine(directory, fileName);
        }

        /// <summary>
        /// Finds the handler by scheme and host, the route by path and method, and calls the route
        /// method with the parameters it declares.
        /// </summary>
        public static async Task<JToken> HandleRequest(string url, string method, JToken data, IJsRequestHandler js)
        {
            var uri = new Uri(url);
            var handler = GetRegisteredHandler<HandlerBase>(uri.Scheme, uri.Host)
                ?? throw new RouteHandlerException(HttpStatusCode.NotFound, $"No handler for {uri.Scheme}://{uri.Host}");
            var path = Uri.UnescapeDataString(uri.AbsolutePath).Trim('/');
            var routeMethod = handler.GetType().GetMethods()
                .FirstOrDefault(m => m.GetCustomAttribute<RouteAttribute>(true) is RouteAttribute r
                    && string.Equals(r.Route, path, StringComparison.OrdinalIgnoreCase)
                    && r.Methods.Contains(method, StringComparer.OrdinalIgnoreCase))
                ?? throw new RouteHandlerException(HttpStatusCode.NotFound, $"No route {method} {path} in {uri.Scheme}://{uri.Host}");

            var request = new HttpRequestDataModel
            {
                Endpoint = path,
                Data = data,
                QueryParams = ParseQuery(uri.Query)
            };
            var arguments = routeMethod.GetParameters().Select(p =>
                p.ParameterType == typeof(HttpRequestDataModel) ? request :
                p.ParameterType == typeof(IJsRequestHandler) ? js :
                p.HasDefaultValue ? p.DefaultValue : null).ToArray();

            object result;
            try
            {
                result = routeMethod.Invoke(handler, arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
            if (result is Task task)
            {
                await task;
                result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
            }
            return result is null ? null : result as JToken ?? JToken.FromObject(result);
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                result[Uri.UnescapeDataString(parts[0].Replace('+', ' '))] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }
            return result;
        }
    }
}
