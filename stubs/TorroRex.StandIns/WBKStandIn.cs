// Stand-in for WBK (the event ticketing reseller that gives away match tickets): the reseller's ticket allocation the
// tests set, and giveaway bookings kept per customer, answered in the snake_case shape BaseWBKService parses.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class WBKStandIn
    {
        public record Booking(string Email, string Name, string Phone, int Quantity, string BookingSource);

        private static readonly object Lock = new object();

        // tickets allocated to the reseller; null: no event open
        public static int? Allocation;
        public static readonly ConcurrentQueue<Booking> Bookings = new ConcurrentQueue<Booking>();

        public static void MapWBK(this WebApplication app)
        {
            var wbk = app.MapGroup("/wbk/api/reseller/allocation");
            wbk.AddEndpointFilter(async (context, next) =>
            {
                var headers = context.HttpContext.Request.Headers;
                // Only the form of the headers is checked here: any Bearer value with any
                // non-empty token header passes, unlike the reseller's API, which refuses
                // credentials it did not issue.
                return !headers.Authorization.ToString().StartsWith("Bearer ") || string.IsNullOrEmpty(headers["token"]) ? Results.StatusCode(401) : await next(context);
            });

            wbk.MapGet("/available", () =>
            {
                lock (Lock)
                {
                    return Allocation == null
                        ? Results.Json(new { status = "error", code = "404", message = "No event available" })
                        : Results.Json(new { status = "success", data = new { available_tickets = Allocation.Value - Booked() } });
                }
            });

            wbk.MapPost("/giveaway/tickets", (JsonElement body) =>
            {
                var quantity = body.TryGetProperty("tickets_quantity", out var q) ? q.GetInt32() : 0;
                var customer = body.TryGetProperty("customer", out var c) ? c : default;
                lock (Lock)
                {
                    if (Allocation == null)
                    {
                        return Results.Json(new { status = "error", code = "404", message = "No event available" });
                    }
                    if (quantity < 1 || customer.ValueKind != JsonValueKind.Object || Allocation.Value - Booked() < quantity)
                    {
                        return Results.Json(new { status = "error", code = "422", message = "No tickets available" });
                    }
                    Bookings.Enqueue(new Booking(Text(customer, "email"), Text(customer, "name"), Text(customer, "phone"), quantity, Text(body, "booking_source")));
                    return Results.Json(new { status = "success", code = "200", message = "Tickets booked" });
                }
            });
        }

        private static int Booked()
        {
            var booked = 0;
            foreach (var booking in Bookings)
            {
                booked += booking.Quantity;
            }
            return booked;
        }

        private static string Text(JsonElement body, string name)
        {
            return body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }
    }
}
