// Stand-in for the video API (Vimeo): keeps the videos that are posted to /vimeo/me/videos and lists them back in the
// shape VideoAPIService parses ({ total, page, per_page, paging, data: [{ uri, name, link, pictures }] }).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class VideoAPIStandIn
    {
        // video id -> video as it was posted, with its uri
        public static readonly ConcurrentDictionary<int, object> Videos = new ConcurrentDictionary<int, object>();
        private static int _lastId;

        public static void MapVideoAPI(this WebApplication app)
        {
            var videos = app.MapGroup("/vimeo/me/videos");

            videos.MapPost("", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request))
                {
                    return Results.Json(new { error = "A valid user token must be passed." }, statusCode: 401);
                }
                var id = System.Threading.Interlocked.Increment(ref _lastId);
                var pictures = body.TryGetProperty("pictures", out var p) ? p : default;
                var video = new
                {
                    uri = $"/videos/{id}",
                    name = body.TryGetProperty("name", out var name) ? name.GetString() : null,
                    link = body.TryGetProperty("link", out var link) ? link.GetString() : null,
                    pictures = new
                    {
                        uri = pictures.ValueKind == JsonValueKind.Object && pictures.TryGetProperty("uri", out var uri) ? uri.GetString() : null,
                        active = pictures.ValueKind == JsonValueKind.Object && pictures.TryGetProperty("active", out var active) && active.GetBoolean()
                    }
                };
                Videos[id] = video;
                return Results.Json(video, statusCode: 201);
            });

            videos.MapGet("", (HttpRequest request, int? page, int? per_page) =>
            {
                if (!Authorized(request))
                {
                    return Results.Json(new { error = "A valid user token must be passed." }, statusCode: 401);
                }
                // per_page has no upper bound here, unlike Vimeo, which caps it at 100.
                var size = per_page ?? 25;
                var number = page ?? 1;
                var all = Videos.OrderBy(v => v.Key).Select(v => v.Value).ToList();
                var last = Math.Max(1, (all.Count + size - 1) / size);
                return Results.Json(new
                {
                    total = all.Count,
                    page = number,
                    per_page = size,
                    paging = new
                    {
                        next = number < last ? $"/me/videos?page={number + 1}" : null,
                        previous = number > 1 ? $"/me/videos?page={number - 1}" : null,
                        first = "/me/videos?page=1",
                        last = $"/me/videos?page={last}"
                    },
                    data = all.Skip((number - 1) * size).Take(size)
                });
            });
        }

        private static bool Authorized(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            // Any non-empty bearer token passes, where Vimeo checks the token itself and answers
            // 401 for one that is invalid or expired.
            return header.StartsWith("Bearer ") && header.Length > "Bearer ".Length;
        }
    }
}
