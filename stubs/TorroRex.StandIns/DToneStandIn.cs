// Stand-in for DT One (international top-up): operators and mobile numbers, and fixed-value products, as the tests
// register them; number lookup, product listing with DT One's paging headers, and asynchronous transactions that are
// created, kept and confirmed. Products answer in the shape BaseDToneService parses; lookup and transactions in DT One's
// snake_case shape; errors as DT One's { "errors": [ { "code", "message" } ] }.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class DToneStandIn
    {
        public record Operator(long Id, string Name, string CountryIso);
        public record Product(long Id, string Name, string Description, long OperatorId, decimal SenderPrice, decimal DestinationAmount, string DestinationCurrency, string Tag, string Type);

        public class Transaction
        {
            public long Id { get; set; }
            public string ExternalId { get; set; }
            public long ProductId { get; set; }
            public string MobileNumber { get; set; }
            public string Status { get; set; }
            // set by a test: the operator declines the top-up when it is confirmed
            public bool Declines { get; set; }
        }

        private static long _lastTransactionId = 1000;

        public static readonly ConcurrentDictionary<long, Operator> Operators = new ConcurrentDictionary<long, Operator>();
        // mobile number -> operator ID
        public static readonly ConcurrentDictionary<string, long> Numbers = new ConcurrentDictionary<string, long>();
        public static readonly ConcurrentDictionary<long, Product> Products = new ConcurrentDictionary<long, Product>();
        public static readonly ConcurrentDictionary<long, Transaction> Transactions = new ConcurrentDictionary<long, Transaction>();

        public static void MapDTone(this WebApplication app)
        {
            var dtone = app.MapGroup("/dtone/v1");
            // The filter only looks for the "Basic " prefix, so any key and secret pass, whereas
            // DT One answers credentials it does not know with 401.
            dtone.AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Headers.Authorization.ToString().StartsWith("Basic ") ? await next(context) : Error(1000401, "Unauthorized", 401));

            dtone.MapPost("/lookup/mobile-number", (JsonElement body) =>
            {
                var number = Text(body, "mobile_number");
                if (number == null || !Numbers.TryGetValue(number, out var operatorId) || !Operators.TryGetValue(operatorId, out var found))
                {
                    return Error(1000400, "Invalid mobile number");
                }
                return Results.Json(Operators.Values
                    .Where(o => o.CountryIso == found.CountryIso)
                    .Select(o => new { id = o.Id, name = o.Name, identified = o.Id == found.Id, country = new { iso_code = o.CountryIso } }));
            });

            dtone.MapGet("/products", (HttpResponse response, string country_iso_code, long? operator_id, int? page, int? per_page, string tags, string type) =>
            {
                if (operator_id != null && !Operators.ContainsKey(operator_id.Value))
                {
                    return Error(1005006, "Operator not found");
                }
                var matching = Products.Values
                    .Where(p => Operators.TryGetValue(p.OperatorId, out var o) && (country_iso_code == null || o.CountryIso == country_iso_code))
                    .Where(p => operator_id == null || p.OperatorId == operator_id)
                    .Where(p => string.IsNullOrEmpty(tags) || string.Equals(p.Tag, tags, StringComparison.OrdinalIgnoreCase))
                    .Where(p => string.IsNullOrEmpty(type) || p.Type == type)
                    .OrderBy(p => p.Id)
                    .ToList();
                var size = per_page > 0 ? per_page.Value : 50;
                response.Headers["X-Total"] = matching.Count.ToString();
                response.Headers["X-Total-Pages"] = ((matching.Count + size - 1) / size).ToString();
                return Results.Json(matching.Skip((Math.Max(page ?? 1, 1) - 1) * size).Take(size).Select(p => new
                {
                    p.Id,
                    p.Name,
                    p.Description,
                    p.SenderPrice,
                    SenderCurrency = "SAR",
                    p.DestinationAmount,
                    p.DestinationCurrency,
                    p.OperatorId,
                    OperatorName = Operators[p.OperatorId].Name
                }), new JsonSerializerOptions());
            });

            dtone.MapPost("/async/transactions", (JsonElement body) =>
            {
                var externalId = Text(body, "external_id");
                var number = body.TryGetProperty("credit_party_identifier", out var party) ? Text(party, "mobile_number") : null;
                if (externalId == null || Transactions.Values.Any(t => t.ExternalId == externalId))
                {
                    return Error(1007001, "External ID already used");
                }
                if (!body.TryGetProperty("product_id", out var productId) || !Products.TryGetValue(productId.GetInt64(), out var product))
                {
                    return Error(1003001, "Product not available");
                }
                if (number == null || !Numbers.TryGetValue(number, out var operatorId) || operatorId != product.OperatorId)
                {
                    return Error(1005003, "Invalid credit party");
                }
                var transaction = new Transaction { Id = Interlocked.Increment(ref _lastTransactionId), ExternalId = externalId, ProductId = product.Id, MobileNumber = number, Status = "CREATED" };
                Transactions[transaction.Id] = transaction;
                return Results.Json(Answer(transaction), statusCode: 201);
            });

            dtone.MapPost("/async/transactions/{id:long}/confirm", (long id) =>
            {
                if (!Transactions.TryGetValue(id, out var transaction))
                {
                    return Error(1008004, "Transaction not found");
                }
                if (transaction.Status != "CREATED")
                {
                    return Error(1007002, "Transaction already confirmed");
                }
                transaction.Status = transaction.Declines ? "DECLINED" : "CONFIRMED";
                return Results.Json(Answer(transaction), statusCode: 202);
            });

            dtone.MapGet("/transactions/{id:long}", (long id) =>
                Transactions.TryGetValue(id, out var transaction) ? Results.Json(Answer(transaction)) : Error(1008004, "Transaction not found"));
        }

        private static object Answer(Transaction t)
        {
            var product = Products[t.ProductId];
            return new
            {
                id = t.Id,
                external_id = t.ExternalId,
                status = new { message = t.Status },
                product = new { id = product.Id, name = product.Name },
                prices = new { retail = new { amount = product.SenderPrice, unit = "SAR" } },
                credit_party_identifier = new { mobile_number = t.MobileNumber }
            };
        }

        private static IResult Error(int code, string message, int statusCode = 400)
        {
            return Results.Json(new { Errors = new[] { new { Code = code, Message = message } } }, new JsonSerializerOptions(), statusCode: statusCode);
        }

        private static string Text(JsonElement body, string name)
        {
            return body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }
    }
}
