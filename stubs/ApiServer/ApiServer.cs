// Stand-in for the remote services server (the real one cannot be had here).
// In memory, per bearer token and API scope: create, update, delete, all, actions-overview; GET <scope>/db serves <data>/<scope>.db.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ApiServer
{
    public static class ApiServer
    {
        private class Store
        {
            public readonly Dictionary<string, JsonObject> Entities = new();
            public readonly Dictionary<string, (string Action, DateTime Moment)> Actions = new();
        }

        private class Fail(int status, string message) : Exception(message) { public readonly int Status = status; }

        private const string MomentFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var urls = builder.Configuration["urls"].NullIfBlank() ?? "http://localhost:5080";
            foreach (var url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (!IsLoopback(url)) throw new ArgumentException($"Refusing to bind '{url}': only loopback (localhost, 127.x, [::1]) is allowed.");
            }
            builder.WebHost.UseUrls(urls);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var dataDir = Path.TrimEndingDirectorySeparator(Path.GetFullPath(builder.Configuration["data"].NullIfBlank() ?? "data"));

            var stores = new Dictionary<string, Store>();
            var gate = new object();
            var lastMoment = DateTime.MinValue;
            DateTime NextMoment()
            {
                var now = DateTime.UtcNow;
                now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
                lastMoment = now > lastMoment ? now : lastMoment.AddMilliseconds(1);
                return lastMoment;
            }

            var app = builder.Build();
            app.Run(async ctx =>
            {
                var req = ctx.Request;
                try
                {
                    var path = (req.Path.Value ?? "").Trim('/');
                    var cut = path.LastIndexOf('/');
                    if (cut <= 0) throw new Fail(404, $"Unknown route: {req.Method} /{path}");
                    var scope = path.Substring(0, cut);
                    var op = req.Method.ToUpperInvariant() + " " + path.Substring(cut + 1);

                    if (op == "GET db")
                    {
                        var file = Path.GetFullPath(Path.Combine(dataDir, scope + ".db"));
                        if (!file.StartsWith(dataDir + Path.DirectorySeparatorChar) || !File.Exists(file)) throw new Fail(404, "No database for scope " + scope);
                        ctx.Response.ContentType = "application/octet-stream";
                        await ctx.Response.SendFileAsync(file);
                        return;
                    }

                    var auth = req.Headers.Authorization.ToString();
                    var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : "";
                    if (token == "") throw new Fail(401, "Missing bearer token");

                    JsonNode body = null;
                    if (req.Method == "POST")
                    {
                        try { body = await JsonNode.ParseAsync(req.Body); }
                        catch (JsonException ex) { throw new Fail(400, "Invalid JSON body: " + ex.Message); }
                    }

                    JsonNode answer;
                    lock (gate)
                    {
                        if (!stores.TryGetValue(token + "\n" + scope, out var store)) stores[token + "\n" + scope] = store = new Store();
                        answer = Handle(op, store, req.Query, body, NextMoment);
                    }
                    await WriteJson(ctx, 200, answer);
                }
                catch (Fail f)
                {
                    await WriteJson(ctx, f.Status, new JsonObject { ["data"] = new JsonObject { ["message"] = f.Message } });
                }
                finally
                {
                    Console.WriteLine($"{req.Method} {req.Path}{req.QueryString} -> {ctx.Response.StatusCode}");
                }
            });
            return app;
        }

        private static JsonNode Handle(string op, Store store, IQueryCollection query, JsonNode body, Func<DateTime> nextMoment)
        {
            switch (op)
            {
                case "POST create":
                {
                    var entity = body as JsonObject ?? throw new Fail(400, "The body must be a JSON object");
                    var id = Guid.NewGuid().ToString();
                    var moment = Stamp(store, id, "Updated", nextMoment());
                    entity["id"] = id;
                    entity["updated"] = moment;
                    if (entity["created"] is null) entity["created"] = moment;
                    store.Entities[id] = entity;
                    return entity.DeepClone();
                }
                case "POST update":
                {
                    var entity = body as JsonObject ?? throw new Fail(400, "The body must be a JSON object");
                    var id = (entity["id"] as JsonValue)?.ToString();
                    if (id is null || !store.Entities.TryGetValue(id, out var stored)) throw new Fail(404, "Unknown id " + id);
                    if (!string.Equals(query["updateData"], "true", StringComparison.OrdinalIgnoreCase))
                    {
                        entity.Remove("data");
                        if (stored["data"] is JsonNode keptData) entity["data"] = keptData.DeepClone();
                    }
                    if (!entity.ContainsKey("created") && stored["created"] is JsonNode created) entity["created"] = created.DeepClone();
                    entity["updated"] = Stamp(store, id, "Updated", nextMoment());
                    store.Entities[id] = entity;
                    return entity.DeepClone();
                }
                case "POST delete":
                {
                    if (body?["ids"] is not JsonArray ids) throw new Fail(400, "The body must have an ids array");
                    foreach (var id in ids.OfType<JsonValue>().Select(x => x.ToString()))
                    {
                        if (store.Entities.Remove(id)) Stamp(store, id, "Deleted", nextMoment());
                    }
                    return JsonValue.Create(true);
                }
                case "GET all":
                {
                    var ids = query["ids"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    var found = ids.Length == 0 ? store.Entities.Values.ToList() : ids.Distinct().Where(store.Entities.ContainsKey).Select(id => store.Entities[id]).ToList();
                    return new JsonObject { ["data"] = new JsonArray(found.Select(e => e.DeepClone()).ToArray()), ["count"] = found.Count };
                }
                case "GET actions-overview":
                {
                    DateTime? start = null;
                    var startText = query["startDate"].ToString().NullIfBlank();
                    if (startText is not null)
                    {
                        if (!DateTime.TryParse(startText, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var s)) throw new Fail(400, "Invalid startDate " + startText);
                        start = s;
                    }
                    var recent = store.Actions.Where(a => start is null || a.Value.Moment > start).OrderBy(a => a.Value.Moment).ToList();
                    var latest = recent.Count > 0 ? recent[^1].Value.Moment : store.Actions.Values.Select(a => (DateTime?)a.Moment).Max();
                    JsonArray IdsOf(string action) => new(recent.Where(a => a.Value.Action == action).Select(a => (JsonNode)a.Key).ToArray());
                    return new JsonObject
                    {
                        ["actions"] = new JsonObject { ["Updated"] = IdsOf("Updated"), ["Deleted"] = IdsOf("Deleted") },
                        ["lastActionMoment"] = latest?.ToString(MomentFormat, CultureInfo.InvariantCulture),
                    };
                }
                default:
                    throw new Fail(404, $"Unknown route: {op}");
            }
        }

        private static string Stamp(Store store, string id, string action, DateTime moment)
        {
            store.Actions[id] = (action, moment);
            return moment.ToString(MomentFormat, CultureInfo.InvariantCulture);
        }

        private static async Task WriteJson(HttpContext ctx, int status, JsonNode node)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(node?.ToJsonString() ?? "null");
        }

        private static bool IsLoopback(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return false;
            var host = uri.Host.Trim('[', ']');
            return host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || (IPAddress.TryParse(host, out var ip) && IPAddress.IsLoopback(ip));
        }

        private static string NullIfBlank(this string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();
    }
}
