// Stand-in for Prireno/Alhila (the partner that keeps the operator's Blue customers): customers created, activated,
// deactivated and updated as the project sends them, looked up by phone. The project's Prireno paths start with "/",
// so they resolve at the root of the stand-ins, not under /prireno/. Answers carry the PascalCase names the models read.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class PrirenoStandIn
    {
        public class Customer
        {
            public int CustomerId { get; set; }
            public string Phone { get; set; }
            public string Name { get; set; }
            public string ArabicName { get; set; }
            public string Email { get; set; }
            public string OfferingName { get; set; }
            public string Status { get; set; }
        }

        private static int _lastId;

        // phone (966…) -> customer
        public static readonly ConcurrentDictionary<string, Customer> Customers = new ConcurrentDictionary<string, Customer>();

        public static void MapPrireno(this WebApplication app)
        {
            var prireno = app.MapGroup("");
            prireno.AddEndpointFilter(async (context, next) =>
                string.IsNullOrEmpty(context.HttpContext.Request.Headers["x-api-key"]) ? Answer(new { Message = "Forbidden" }, statusCode: 403) : await next(context));

            prireno.MapPost("/create_customer", (JsonElement body) =>
            {
                var phone = Text(body, "Phone");
                if (string.IsNullOrEmpty(phone))
                {
                    return Answer(new { Message = "Phone is required" }, statusCode: 400);
                }
                if (Customers.ContainsKey(phone))
                {
                    return Answer(new { Message = "Customer already exists", Customers[phone].CustomerId }, statusCode: 409);
                }
                var customer = new Customer { CustomerId = Interlocked.Increment(ref _lastId), Phone = phone, Status = "active" };
                Fill(customer, body);
                Customers[phone] = customer;
                return Answer(new { customer.CustomerId, Message = "Customer created" });
            });

            prireno.MapPut("/activate_customer", (JsonElement body) => Change(body, c => c.Status = "active"));
            prireno.MapPut("/deactivate_customer", (JsonElement body) => Change(body, c => c.Status = "inactive"));
            prireno.MapPut("/update_customer", (JsonElement body) => Change(body, c => Fill(c, body)));

            prireno.MapGet("/check_customer", (string phone) =>
                phone != null && Customers.TryGetValue(phone, out var customer)
                    ? Answer(new { customer.CustomerId, customer.Status, customer.OfferingName })
                    : Answer(new { Status = "not_found" }, statusCode: 404));
        }

        private static IResult Answer(object response, int statusCode = 200)
        {
            return Results.Json(response, new JsonSerializerOptions(), statusCode: statusCode);
        }

        private static IResult Change(JsonElement body, Action<Customer> change)
        {
            var phone = Text(body, "Phone");
            if (phone == null || !Customers.TryGetValue(phone, out var customer))
            {
                return Answer(new { Message = "Customer not found" }, statusCode: 404);
            }
            change(customer);
            return Answer(new { customer.CustomerId, Message = "Customer updated" });
        }

        private static void Fill(Customer customer, JsonElement body)
        {
            customer.Name = Text(body, "Name") ?? customer.Name;
            customer.ArabicName = Text(body, "ArabicName") ?? customer.ArabicName;
            customer.Email = Text(body, "Email") ?? customer.Email;
            customer.OfferingName = Text(body, "OfferingName") ?? customer.OfferingName;
        }

        // Request names are read without regard to case.
        private static string Text(JsonElement body, string name)
        {
            var property = body.ValueKind == JsonValueKind.Object
                ? body.EnumerateObject().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                : default;
            return property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : null;
        }
    }
}
