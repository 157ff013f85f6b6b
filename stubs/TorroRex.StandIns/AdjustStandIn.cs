// Stand-in for Adjust (mobile ad attribution, an ad service): the server-to-server event endpoint, plain and data-residency,
// keeping every event it accepts with its form fields; it refuses calls without a bearer token, an event token or a device ID.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class AdjustStandIn
    {
        public record Event(string Path, Dictionary<string, string> Fields);

        private static readonly string[] DeviceIds = { "adid", "gps_adid", "idfa", "android_id", "idfv" };

        public static readonly ConcurrentQueue<Event> Events = new ConcurrentQueue<Event>();
        // While set, Adjust answers as an unavailable service.
        public static volatile bool Unavailable;

        public static void MapAdjust(this WebApplication app)
        {
            app.MapPost("/adjust/event", (HttpRequest request) => Track(request, "event"));
            app.MapPost("/adjust/dr/event", (HttpRequest request) => Track(request, "dr/event"));
        }

        private static async System.Threading.Tasks.Task<IResult> Track(HttpRequest request, string path)
        {
            if (Unavailable)
            {
                return Results.StatusCode(503);
            }
            if (!request.Headers.Authorization.ToString().StartsWith("Bearer ") || !request.HasFormContentType)
            {
                return Results.Json(new { error = "Unauthorized" }, statusCode: 401);
            }
            var form = await request.ReadFormAsync();
            var fields = form.ToDictionary(f => f.Key, f => f.Value.ToString());
            if (!fields.TryGetValue("event_token", out var token) || string.IsNullOrEmpty(token))
            {
                return Results.Json(new { error = "Event token missing" }, statusCode: 400);
            }
            if (!DeviceIds.Any(fields.ContainsKey))
            {
                return Results.Json(new { error = "Device ID missing" }, statusCode: 400);
            }
            Events.Enqueue(new Event(path, fields));
            return Results.Json(new { status = "OK" });
        }
    }
}
