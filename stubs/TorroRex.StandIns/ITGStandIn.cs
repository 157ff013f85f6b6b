// Stand-in for ITG (the operator's charging and offers gateway): charges and refunds against the balances the tests
// set, offers and postpaid eligibility the tests register, and the push notifications it is sent, kept in order, in
// the shape BaseITGService parses ({ code, msg, ... }).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class ITGStandIn
    {
        // msisdn -> balance
        public static readonly ConcurrentDictionary<string, decimal> Balances = new ConcurrentDictionary<string, decimal>();
        // msisdn -> offers (offerId, name, description, price)
        public static readonly ConcurrentDictionary<string, List<object>> Offers = new ConcurrentDictionary<string, List<object>>();
        // msisdns that may take a postpaid line
        public static readonly ConcurrentDictionary<string, bool> PostpaidEligible = new ConcurrentDictionary<string, bool>();
        // charge id -> (msisdn, fees, refunded)
        public static readonly ConcurrentDictionary<string, (string Msisdn, decimal Fees, bool Refunded)> Charges = new ConcurrentDictionary<string, (string, decimal, bool)>();
        // push notifications received, in order
        public static readonly ConcurrentQueue<(string Msisdn, string Title, string Content)> Pushes = new ConcurrentQueue<(string, string, string)>();

        public static void MapITG(this WebApplication app)
        {
            var itg = app.MapGroup("/itg/ITG");

            app.MapPost("/api/ITG/Testing/PushNotification", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request))
                {
                    return Results.Json(new { code = 403, msg = "Invalid token" });
                }
                Pushes.Enqueue((body.GetProperty("msisdn").GetString(), body.GetProperty("title").GetString(), body.GetProperty("content").GetString()));
                return Results.Json(new { code = 200, msg = "Sent" });
            });

            itg.MapPost("/ICT/Charge", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request))
                {
                    return Results.Json(new { code = 403, msg = "Invalid token" });
                }
                var msisdn = body.GetProperty("msisdn").GetString();
                var fees = body.GetProperty("fees").GetDecimal();
                if (!Balances.TryGetValue(msisdn, out var balance))
                {
                    return Results.Json(new { code = 401, msg = "Invalid number" });
                }
                if (balance < fees)
                {
                    return Results.Json(new { code = 402, msg = "Insufficient balance" });
                }
                Balances[msisdn] = balance - fees;
                var id = Guid.NewGuid().ToString("N");
                Charges[id] = (msisdn, fees, false);
                return Results.Json(new { code = 200, msg = id });
            });

            itg.MapPost("/ICT/Refund", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request))
                {
                    return Results.Json(new { code = 403, msg = "Invalid token" });
                }
                var msisdn = body.GetProperty("msisdn").GetString();
                if (!Balances.ContainsKey(msisdn))
                {
                    return Results.Json(new { code = 401, msg = "Invalid number" });
                }
                Balances.AddOrUpdate(msisdn, 0, (_, b) => b + body.GetProperty("fees").GetDecimal());
                return Results.Json(new { code = 200, msg = "Refunded" });
            });

            itg.MapGet("/QUAVORIA/GetOffers/{msisdn}", (HttpRequest request, string msisdn) =>
            {
                if (!Authorized(request))
                {
                    return Results.Json(new { code = 403, msg = "Invalid token" });
                }
                return Results.Json(new { code = 200, msg = "OK", offers = Offers.TryGetValue(msisdn, out var offers) ? offers : new List<object>() });
            });

            itg.MapPost("/QUAVORIA/checkPostpaidEligibility", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request))
                {
                    return Results.Json(new { code = 403, msg = "Invalid token" });
                }
                return PostpaidEligible.ContainsKey(body.GetProperty("msisdn").GetString())
                    ? Results.Json(new { code = 200, msg = "Eligible" })
                    : Results.Json(new { code = 405, msg = "Not eligible" });
            });
        }

        private static bool Authorized(HttpRequest request)
        {
            return !string.IsNullOrEmpty(request.Headers["RBM-Auth-Token"]);
        }
    }
}
