// Stand-in for Payfort (Amazon Payment Services, the card payment gateway, a billing system): its JSON API at /payfort/,
// answering CHECK_STATUS queries for the merchant references it knows. A payment stays pending (transaction status 19)
// until a test marks it paid (14) or declined (13) with Pay or Decline; nothing else changes it. Requests and answers are
// signed as Payfort does: SHA-256 over the merchant's phrase, the sorted name=value fields and the phrase again.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;

namespace TorroRex.StandIns
{
    public static class PayfortStandIn
    {
        public class Transaction
        {
            public string MerchantReference { get; set; }
            public string TransactionStatus { get; set; } = "19";
            public string TransactionMessage { get; set; } = "Transaction pending";
            public long? CapturedAmount { get; set; }
        }

        // The merchant account's SHA phrases, as set in its Payfort back office (the same as the program's settings).
        public static string RequestPhrase = "local-request-phrase";
        public static string ResponsePhrase = "local-response-phrase";

        // merchant reference -> the payment the shopper started on it
        public static readonly ConcurrentDictionary<string, Transaction> Transactions = new ConcurrentDictionary<string, Transaction>();

        public static Transaction Start(string merchantReference)
        {
            return Transactions.GetOrAdd(merchantReference, reference => new Transaction { MerchantReference = reference });
        }

        // Amounts in halalas, as Payfort keeps them.
        public static Transaction Pay(string merchantReference, long amount)
        {
            var transaction = Start(merchantReference);
            transaction.TransactionStatus = "14";
            transaction.TransactionMessage = "Success";
            transaction.CapturedAmount = amount;
            return transaction;
        }

        public static Transaction Decline(string merchantReference)
        {
            var transaction = Start(merchantReference);
            transaction.TransactionStatus = "13";
            transaction.TransactionMessage = "Purchase failure";
            return transaction;
        }

        public static void MapPayfort(this WebApplication app)
        {
            app.MapPost("/payfort/", (JsonElement body) =>
            {
                var fields = body.EnumerateObject().Where(p => p.Value.ValueKind != JsonValueKind.Null)
                    .ToDictionary(p => p.Name, p => p.Value.ToString());
                var answer = new Dictionary<string, object>
                {
                    ["query_command"] = fields.GetValueOrDefault("query_command"),
                    ["access_code"] = fields.GetValueOrDefault("access_code"),
                    ["merchant_identifier"] = fields.GetValueOrDefault("merchant_identifier"),
                    ["merchant_reference"] = fields.GetValueOrDefault("merchant_reference"),
                    ["language"] = fields.GetValueOrDefault("language")
                };
                if (fields.GetValueOrDefault("signature") != Sign(fields, RequestPhrase))
                {
                    answer["status"] = "00";
                    answer["response_code"] = "00008";
                    answer["response_message"] = "Signature mismatch";
                }
                else if (fields.GetValueOrDefault("query_command") != "CHECK_STATUS")
                {
                    answer["status"] = "00";
                    answer["response_code"] = "00016";
                    answer["response_message"] = "Invalid command";
                }
                else if (!Transactions.TryGetValue(fields.GetValueOrDefault("merchant_reference") ?? "", out var transaction))
                {
                    answer["status"] = "12";
                    answer["response_code"] = "12036";
                    answer["response_message"] = "Order not found";
                }
                else
                {
                    answer["status"] = "12";
                    answer["response_code"] = "12000";
                    answer["response_message"] = "Success";
                    answer["transaction_status"] = transaction.TransactionStatus;
                    answer["transaction_message"] = transaction.TransactionMessage;
                    answer["captured_amount"] = transaction.CapturedAmount;
                }
                answer["signature"] = Sign(answer.Where(a => a.Value != null).ToDictionary(a => a.Key, a => a.Value.ToString()), ResponsePhrase);
                return answer.Where(a => a.Value != null).ToDictionary(a => a.Key, a => a.Value);
            });
        }

        private static string Sign(Dictionary<string, string> fields, string phrase)
        {
            var text = phrase + string.Concat(fields.Where(f => f.Key != "signature" && !string.IsNullOrEmpty(f.Value))
                .OrderBy(f => f.Key, StringComparer.Ordinal).Select(f => $"{f.Key}={f.Value}")) + phrase;
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }
    }
}
