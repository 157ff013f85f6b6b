// Stand-in for OTO (the delivery company that delivers SIM cards and shop orders, named HTTP client "OTO"): bearer
// tokens issued from a refresh token, the delivery cities and products the tests register, and the orders it is sent,
// from which it answers coverage, cities, time slots (a slot is full once its orders reach the city's capacity),
// products and order status, in the camelCase shape BaseOTOService parses.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class OTOStandIn
    {
        public record City(string Name, double Latitude, double Longitude, string[] Times, int SlotCapacity);
        public record Product(string Name, string Sku, decimal Price);
        public record Item(string Sku, string Name, int Quantity, decimal Price);
        public class Order
        {
            public string OrderId { get; init; }
            public string OtoId { get; init; }
            public string City { get; init; }
            public DateTime? DeliverySlotFrom { get; init; }
            public List<Item> Items { get; init; }
            public string Body { get; init; }
            public string Status { get; set; } = "new";
        }

        private const double CoverageKm = 50;
        private static readonly TimeSpan Riyadh = TimeSpan.FromHours(3);
        private static readonly object Lock = new object();

        public static readonly ConcurrentDictionary<string, City> Cities = new ConcurrentDictionary<string, City>(StringComparer.OrdinalIgnoreCase);
        public static readonly ConcurrentDictionary<string, Product> Products = new ConcurrentDictionary<string, Product>();
        public static readonly ConcurrentDictionary<string, Order> Orders = new ConcurrentDictionary<string, Order>();
        public static readonly ConcurrentDictionary<string, bool> Tokens = new ConcurrentDictionary<string, bool>();

        public static void MapOTO(this WebApplication app)
        {
            app.MapPost("/oto/refreshToken", (JsonElement body) =>
            {
                if (string.IsNullOrEmpty(Text(body, "refreshToken")))
                {
                    return Results.StatusCode(401);
                }
                var token = "oto-" + Guid.NewGuid().ToString("N");
                Tokens[token] = true;
                return Results.Json(new { success = true, accessToken = token });
            });

            var oto = app.MapGroup("/oto");
            oto.AddEndpointFilter(async (context, next) =>
            {
                var header = context.HttpContext.Request.Headers.Authorization.ToString();
                return header.StartsWith("Bearer ") && Tokens.ContainsKey(header.Substring(7))
                    ? await next(context)
                    : Results.StatusCode(401);
            });

            oto.MapGet("/healthCheck", () => Results.Json(new { success = true }));

            oto.MapPost("/checkCoverage", (JsonElement body) =>
            {
                var city = Covering(Text(body, "city"), Number(body, "latitude"), Number(body, "longitude"));
                return Results.Json(new { success = true, isCovered = city != null, city = city?.Name });
            });

            oto.MapPost("/availableCities", (JsonElement body) =>
            {
                var (skip, take) = Page(body);
                var cities = Cities.Values.OrderBy(c => c.Name).Skip(skip).Take(take)
                    .Select(c => new { name = c.Name, latitude = c.Latitude, longitude = c.Longitude });
                return Results.Json(new { success = true, totalCount = Cities.Count, orders = cities });
            });

            oto.MapPost("/availableTimeslots", (JsonElement body) =>
            {
                var city = Covering(null, Number(body, "latitude"), Number(body, "longitude"));
                var slots = new List<object>();
                if (city != null)
                {
                    var today = DateTime.UtcNow.Add(Riyadh).Date;
                    for (var day = today; day <= today.AddDays(2); day = day.AddDays(1))
                    {
                        var times = city.Times.Where(t => Booked(city, day, t) < city.SlotCapacity).ToArray();
                        if (times.Any())
                        {
                            slots.Add(new { day = day.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), times });
                        }
                    }
                }
                return Results.Json(new { success = true, availableSlots = slots });
            });

            oto.MapPost("/productList", (JsonElement body) =>
            {
                var (skip, take) = Page(body);
                var products = Products.Values.OrderBy(p => p.Name).Skip(skip).Take(take)
                    .Select(p => new { name = p.Name, sku = p.Sku, price = p.Price });
                return Results.Json(new { success = true, totalCount = Products.Count, products });
            });

            oto.MapPost("/createOrder", (JsonElement body) =>
            {
                var orderId = Text(body, "orderId");
                var items = Property(body, "items", out var list) && list.ValueKind == JsonValueKind.Array
                    ? list.EnumerateArray().Select(i => new Item(Text(i, "sku"), Text(i, "name"), (int)(Number(i, "quantity") ?? 1), (decimal)(Number(i, "price") ?? 0))).ToList()
                    : new List<Item>();
                if (string.IsNullOrEmpty(orderId) || !items.Any())
                {
                    return Results.Json(new { success = false, errorMsg = "orderId and items are required" });
                }
                var unknown = items.FirstOrDefault(i => !Products.Values.Any(p => p.Sku == i.Sku));
                if (unknown != null)
                {
                    return Results.Json(new { success = false, errorMsg = $"Unknown SKU {unknown.Sku}" });
                }
                var customer = Property(body, "customer", out var c) ? c : default;
                var order = new Order
                {
                    OrderId = orderId,
                    OtoId = Guid.NewGuid().ToString("N").Substring(0, 10),
                    City = customer.ValueKind == JsonValueKind.Object ? Text(customer, "city") : null,
                    DeliverySlotFrom = DateTime.TryParse(Text(body, "deliverySlotFrom"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var from) ? from : null,
                    Items = items,
                    Body = body.GetRawText()
                };
                return Orders.TryAdd(orderId, order)
                    ? Results.Json(new { success = true, otoId = order.OtoId })
                    : Results.Json(new { success = false, errorMsg = $"Order {orderId} already exists" });
            });

            oto.MapGet("/orderDetails", (string orderId) =>
            {
                return orderId != null && Orders.TryGetValue(orderId, out var order)
                    ? Results.Json(new { success = true, orderId = order.OrderId, otoId = order.OtoId, status = order.Status, items = order.Items })
                    : Results.Json(new { success = false, errorMsg = "Order not found" });
            });
        }

        // A city named in the request, else the nearest registered city within reach of the coordinates.
        private static City Covering(string name, double? latitude, double? longitude)
        {
            if (!string.IsNullOrWhiteSpace(name) && Cities.TryGetValue(name.Trim(), out var named))
            {
                return named;
            }
            if (latitude == null || longitude == null)
            {
                return null;
            }
            return Cities.Values.Select(c => (City: c, Km: Distance(c.Latitude, c.Longitude, latitude.Value, longitude.Value)))
                .Where(c => c.Km <= CoverageKm).OrderBy(c => c.Km).Select(c => c.City).FirstOrDefault();
        }

        private static int Booked(City city, DateTime day, string time)
        {
            var from = DateTime.ParseExact($"{day:dd/MM/yyyy} {time.Split('-')[0]}", new[] { "dd/MM/yyyy h:mmtt", "dd/MM/yyyy htt" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            return Orders.Values.Count(o => o.DeliverySlotFrom == from && string.Equals(o.City, city.Name, StringComparison.OrdinalIgnoreCase) && o.Status != "canceled");
        }

        private static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double Rad(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static (int Skip, int Take) Page(JsonElement body)
        {
            var page = (int)Math.Max(Number(body, "page") ?? 1, 1);
            var perPage = (int)Math.Max(Number(body, "perPage") ?? 100, 1);
            return ((page - 1) * perPage, perPage);
        }

        // Field names as the project sends them, in either case.
        private static bool Property(JsonElement element, string name, out JsonElement value)
        {
            value = element.ValueKind == JsonValueKind.Object
                ? element.EnumerateObject().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)).Value
                : default;
            return value.ValueKind != JsonValueKind.Undefined;
        }

        private static string Text(JsonElement element, string name)
        {
            return Property(element, name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }

        private static double? Number(JsonElement element, string name)
        {
            return Property(element, name, out var value) && value.ValueKind == JsonValueKind.Number ? value.GetDouble() : null;
        }
    }
}
