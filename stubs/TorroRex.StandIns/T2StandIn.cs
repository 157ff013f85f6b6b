// Stand-in for T2 (the call registry that records whether a subscriber allows marketing calls and ads): the consent
// each number was last given, kept as the project posts it and answered to its queries as a bare JSON boolean.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class T2StandIn
    {
        // phone number (with country code) -> whether ads are allowed
        public static readonly ConcurrentDictionary<string, bool> Registry = new ConcurrentDictionary<string, bool>();

        public static void MapT2(this WebApplication app)
        {
            var t2 = app.MapGroup("/t2");
            t2.AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Headers.Authorization.ToString().StartsWith("Basic ") ? await next(context) : Results.StatusCode(401));

            t2.MapGet("/call-registry-external", (string phoneNumber) =>
                string.IsNullOrEmpty(phoneNumber) ? Results.BadRequest() : Results.Json(Registry.TryGetValue(phoneNumber, out var allowed) && allowed));

            t2.MapPost("/call-registry-external", (JsonElement body) =>
            {
                if (!body.TryGetProperty("PhoneNumber", out var phone) || phone.ValueKind != JsonValueKind.String || !body.TryGetProperty("Allow", out var allow))
                {
                    return Results.BadRequest();
                }
                Registry[phone.GetString()] = allow.GetBoolean();
                return Results.Ok();
            });
        }
    }
}
