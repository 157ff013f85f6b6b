// Stand-in for HyperPay (the card payment gateway, a billing system): checkouts and the payments made on them, refunds,
// and merchant-initiated payments on registered cards, kept as the requests create them. A payment stays pending until a
// test marks it paid or declined (Pay, Decline); nothing else changes it. Every call needs a bearer token.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class HyperPayStandIn
    {
        public const string PENDING = "000.200.000";
        public const string CHECKOUT_CREATED = "000.200.100";
        public const string SUCCEEDED = "000.000.000";
        public const string DECLINED = "800.100.151";
        private const string NOT_FOUND = "700.400.580";

        public class Transaction
        {
            public string Id { get; set; }
            public string CheckoutId { get; set; }
            public string EntityId { get; set; }
            public string Amount { get; set; }
            public string Currency { get; set; }
            public string PaymentType { get; set; }
            public string MerchantTransactionId { get; set; }
            public string PaymentBrand { get; set; }
            public bool CreateRegistration { get; set; }
            public string RegistrationId { get; set; }
            public string ResultCode { get; set; } = PENDING;
            public string ReferencedId { get; set; }
        }

        // checkout id -> the payment made on it; payment id -> refunds and merchant-initiated payments
        public static readonly ConcurrentDictionary<string, Transaction> Checkouts = new ConcurrentDictionary<string, Transaction>();
        public static readonly ConcurrentDictionary<string, Transaction> Payments = new ConcurrentDictionary<string, Transaction>();

        // The shopper pays on the checkout (or a merchant-initiated payment goes through), by checkout id, payment id or merchant transaction id.
        public static Transaction Pay(string reference, string paymentBrand = "VISA")
        {
            var transaction = Find(reference);
            transaction.ResultCode = SUCCEEDED;
            transaction.PaymentBrand = paymentBrand;
            if (transaction.CreateRegistration)
            {
                transaction.RegistrationId = NewId();
            }
            return transaction;
        }

        public static Transaction Decline(string reference)
        {
            var transaction = Find(reference);
            transaction.ResultCode = DECLINED;
            return transaction;
        }

        public static void MapHyperPay(this WebApplication app)
        {
            var hyperPay = app.MapGroup("/hyperpay/v1");
            // Any value after "Bearer " passes here, whereas HyperPay answers an access token it
            // does not know as unauthorized.
            hyperPay.AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Headers.Authorization.ToString().StartsWith("Bearer ") ? await next(context) : Results.StatusCode(401));

            hyperPay.MapPost("/checkouts", async (HttpRequest request) =>
            {
                var form = await ReadForm(request);
                var checkout = new Transaction
                {
                    Id = NewId(),
                    EntityId = form.GetValueOrDefault("entityId"),
                    Amount = form.GetValueOrDefault("amount"),
                    Currency = form.GetValueOrDefault("currency"),
                    PaymentType = form.GetValueOrDefault("paymentType"),
                    MerchantTransactionId = form.GetValueOrDefault("merchantTransactionId"),
                    CreateRegistration = form.GetValueOrDefault("createRegistration") == "true"
                };
                // Only entityId and amount are checked here, whereas HyperPay also refuses a
                // checkout that has no currency or no paymentType.
                if (string.IsNullOrEmpty(checkout.EntityId) || string.IsNullOrEmpty(checkout.Amount))
                {
                    return Result("200.300.404", "invalid or missing parameter", 400);
                }
                checkout.CheckoutId = checkout.Id;
                Checkouts[checkout.Id] = checkout;
                return Results.Json(new { id = checkout.Id, result = Outcome(CHECKOUT_CREATED), ndc = checkout.Id });
            });

            hyperPay.MapGet("/checkouts/{id}/payment", (string id) =>
                Checkouts.TryGetValue(id, out var checkout) ? Results.Json(Describe(checkout)) : Result(NOT_FOUND, "cannot find transaction", 404));

            hyperPay.MapGet("/query", (string merchantTransactionId) =>
            {
                var found = Checkouts.Values.Concat(Payments.Values).Where(t => t.MerchantTransactionId == merchantTransactionId).ToList();
                return found.Count == 0
                    ? Result(NOT_FOUND, "cannot find transaction", 404)
                    : Results.Json(new { result = Outcome("000.000.100"), payments = found.Select(Describe) });
            });

            hyperPay.MapPost("/payments/{id}", async (string id, HttpRequest request) =>
            {
                var form = await ReadForm(request);
                var paid = Checkouts.Values.Concat(Payments.Values).FirstOrDefault(t => PaymentId(t) == id && t.ResultCode == SUCCEEDED && t.PaymentType == "DB");
                if (paid == null || form.GetValueOrDefault("paymentType") != "RF")
                {
                    return Result(NOT_FOUND, "cannot find transaction", 400);
                }
                var refund = new Transaction
                {
                    Id = NewId(),
                    EntityId = form.GetValueOrDefault("entityId"),
                    Amount = form.GetValueOrDefault("amount"),
                    Currency = form.GetValueOrDefault("currency"),
                    PaymentType = "RF",
                    MerchantTransactionId = paid.MerchantTransactionId,
                    ReferencedId = id,
                    ResultCode = SUCCEEDED
                };
                Payments[refund.Id] = refund;
                return Results.Json(Describe(refund));
            });

            hyperPay.MapPost("/registrations/{registrationId}/payments", async (string registrationId, HttpRequest request) =>
            {
                var form = await ReadForm(request);
                if (!Checkouts.Values.Any(t => t.RegistrationId == registrationId))
                {
                    return Result("100.150.101", "invalid registration", 400);
                }
                var payment = new Transaction
                {
                    Id = NewId(),
                    EntityId = form.GetValueOrDefault("entityId"),
                    Amount = form.GetValueOrDefault("amount"),
                    Currency = form.GetValueOrDefault("currency"),
                    PaymentType = form.GetValueOrDefault("paymentType"),
                    MerchantTransactionId = form.GetValueOrDefault("merchantTransactionId"),
                    RegistrationId = registrationId
                };
                Payments[payment.Id] = payment;
                return Results.Json(Describe(payment));
            });
        }

        private static Transaction Find(string reference)
        {
            return Checkouts.Values.Concat(Payments.Values).First(t => t.Id == reference || t.CheckoutId == reference || t.MerchantTransactionId == reference);
        }

        // Before it is paid, a checkout answers with its own id; once paid, with the payment's.
        private static string PaymentId(Transaction transaction)
        {
            return transaction.CheckoutId == null ? transaction.Id : "P" + transaction.Id;
        }

        private static object Describe(Transaction transaction)
        {
            return new
            {
                id = transaction.ResultCode == SUCCEEDED ? PaymentId(transaction) : transaction.Id,
                paymentType = transaction.PaymentType,
                paymentBrand = transaction.PaymentBrand,
                amount = transaction.Amount,
                currency = transaction.Currency,
                merchantTransactionId = transaction.MerchantTransactionId,
                registrationId = transaction.RegistrationId,
                referencedId = transaction.ReferencedId,
                result = Outcome(transaction.ResultCode),
                resultDetails = new { CardholderInitiatedTransactionID = transaction.RegistrationId == null ? null : "CIT" + transaction.Id }
            };
        }

        private static object Outcome(string code)
        {
            var description = code switch
            {
                SUCCEEDED => "Transaction succeeded",
                CHECKOUT_CREATED => "successfully created checkout",
                PENDING => "transaction pending",
                DECLINED => "transaction declined (invalid card)",
                "000.000.100" => "successful request",
                _ => "request failed"
            };
            return new { code, description };
        }

        private static IResult Result(string code, string description, int status)
        {
            return Results.Json(new { result = new { code, description } }, statusCode: status);
        }

        private static async Task<Dictionary<string, string>> ReadForm(HttpRequest request)
        {
            var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
            return form?.ToDictionary(f => f.Key, f => f.Value.ToString()) ?? new Dictionary<string, string>();
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N").ToUpperInvariant().Substring(0, 24);
        }
    }
}
