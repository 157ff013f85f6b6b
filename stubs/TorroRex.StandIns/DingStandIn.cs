// Stand-in for DingConnect (international mobile top-up): providers, regions, products and their descriptions as
// the tests register them, account lookup, transfers sent (kept with their state) and transfer records, answered in
// the PascalCase shape BaseDingService parses.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class DingStandIn
    {
        public record Provider(string ProviderCode, string CountryIso, string Name, string[] RegionCodes);
        public record Product(string SkuCode, string ProviderCode, string RegionCode, string Benefits, string DisplayText, decimal MinSendValue, decimal MaxSendValue, decimal ReceivePerSend, string ReceiveCurrencyIso);
        public record Region(string RegionCode, string RegionName, string CountryIso);

        public class Transfer
        {
            public string TransferRef { get; set; }
            public string DistributorRef { get; set; }
            public string SkuCode { get; set; }
            public string AccountNumber { get; set; }
            public decimal SendValue { get; set; }
            public decimal ReceiveValue { get; set; }
            public string ReceiveCurrencyIso { get; set; }
            public string ProcessingState { get; set; }
        }

        public static readonly ConcurrentDictionary<string, Provider> Providers = new ConcurrentDictionary<string, Provider>();
        public static readonly ConcurrentDictionary<string, Product> Products = new ConcurrentDictionary<string, Product>();
        public static readonly ConcurrentDictionary<string, Region> Regions = new ConcurrentDictionary<string, Region>();
        // account number -> provider code it belongs to
        public static readonly ConcurrentDictionary<string, string> Accounts = new ConcurrentDictionary<string, string>();
        // (sku code, language) -> localized display text
        public static readonly ConcurrentDictionary<(string, string), string> Descriptions = new ConcurrentDictionary<(string, string), string>();
        // distributor ref -> transfer sent
        public static readonly ConcurrentDictionary<string, Transfer> Transfers = new ConcurrentDictionary<string, Transfer>();

        public static void MapDing(this WebApplication app)
        {
            var ding = app.MapGroup("/ding/api/V1");
            // Any non-empty api_key header gets through, because this filter never checks the
            // value itself; DingConnect rejects a key it does not recognise.
            ding.AddEndpointFilter(async (context, next) =>
                string.IsNullOrEmpty(context.HttpContext.Request.Headers["api_key"]) ? Results.StatusCode(401) : await next(context));

            ding.MapGet("/GetAccountLookup", (string accountNumber) =>
            {
                if (accountNumber == null || !Accounts.TryGetValue(accountNumber, out var providerCode) || !Providers.TryGetValue(providerCode, out var provider))
                {
                    return Error("AccountNumberInvalid", "AccountNumber");
                }
                // The account number must match a registered key exactly and is echoed back
                // unchanged as AccountNumberNormalized, whereas DingConnect normalizes the number
                // it is given.
                return Answer(new
                {
                    ResultCode = 1,
                    ErrorCodes = new object[0],
                    CountryIso = provider.CountryIso,
                    AccountNumberNormalized = accountNumber,
                    Items = provider.RegionCodes.Select(r => new { ProviderCode = provider.ProviderCode, RegionCode = r })
                });
            });

            ding.MapGet("/GetProviders", (string providerCodes, string accountNumber) =>
            {
                var items = Providers.Values
                    .Where(p => In(providerCodes, p.ProviderCode))
                    .Where(p => accountNumber == null || (Accounts.TryGetValue(accountNumber, out var code) && code == p.ProviderCode))
                    .Select(p => new { p.ProviderCode, p.CountryIso, p.Name, ShortName = p.Name, LogoUrl = "", RegionCodes = p.RegionCodes });
                return Answer(new { ResultCode = 1, ErrorCodes = new object[0], Items = items });
            });

            ding.MapGet("/GetRegions", (string countryIsos) =>
                Answer(new { ResultCode = 1, ErrorCodes = new object[0], Items = Regions.Values.Where(r => In(countryIsos, r.CountryIso)) }));

            ding.MapGet("/GetProducts", (string countryIsos, string providerCodes, string accountNumber, string benefits) =>
            {
                var items = Products.Values
                    .Where(p => Providers.TryGetValue(p.ProviderCode, out var provider) && In(countryIsos, provider.CountryIso))
                    .Where(p => In(providerCodes, p.ProviderCode))
                    .Where(p => accountNumber == null || (Accounts.TryGetValue(accountNumber, out var code) && code == p.ProviderCode))
                    .Where(p => benefits == null || benefits.Split(',').Any(b => p.Benefits.Contains(b)))
                    .Select(p => new
                    {
                        p.ProviderCode,
                        p.SkuCode,
                        LocalizationKey = p.SkuCode,
                        DefaultDisplayText = p.DisplayText,
                        p.Benefits,
                        p.RegionCode,
                        Minimum = Price(p, p.MinSendValue),
                        Maximum = Price(p, p.MaxSendValue)
                    });
                return Answer(new { ResultCode = 1, ErrorCodes = new object[0], Items = items });
            });

            ding.MapGet("/GetProductDescriptions", (string languageCodes, string skuCodes) =>
            {
                var items = Descriptions
                    .Where(d => In(skuCodes, d.Key.Item1) && In(languageCodes, d.Key.Item2))
                    .Select(d => new { LanguageCode = d.Key.Item2, LocalizationKey = d.Key.Item1, DisplayText = d.Value, DescriptionMarkdown = d.Value });
                return Answer(new { ResultCode = 1, ErrorCodes = new object[0], Items = items });
            });

            ding.MapPost("/SendTransfer", (JsonElement body) =>
            {
                var sku = Text(body, "SkuCode");
                var account = Text(body, "AccountNumber");
                var sendValue = body.TryGetProperty("SendValue", out var value) ? value.GetDecimal() : 0;
                if (sku == null || !Products.TryGetValue(sku, out var product))
                {
                    return Error("RequestInvalid", "SkuCode");
                }
                if (account == null || !Accounts.TryGetValue(account, out var code) || code != product.ProviderCode)
                {
                    return Error("AccountNumberInvalid", "AccountNumber");
                }
                if (sendValue < product.MinSendValue || sendValue > product.MaxSendValue)
                {
                    return Error("ParameterOutOfRange", "SendValue");
                }
                var transfer = new Transfer
                {
                    TransferRef = Guid.NewGuid().ToString("N"),
                    DistributorRef = Text(body, "DistributorRef"),
                    SkuCode = sku,
                    AccountNumber = account,
                    SendValue = sendValue,
                    ReceiveValue = sendValue * product.ReceivePerSend,
                    ReceiveCurrencyIso = product.ReceiveCurrencyIso,
                    ProcessingState = "Submitted"
                };
                Transfers[transfer.DistributorRef ?? transfer.TransferRef] = transfer;
                return Answer(new { ResultCode = 1, ErrorCodes = new object[0], TransferRecord = Record(transfer) });
            });

            ding.MapPost("/ListTransferRecords", (JsonElement body) =>
            {
                // Only DistributorRef is read from the body. A body without one gives null, so it
                // matches every transfer stored with a null DistributorRef. Other filters
                // DingConnect accepts, such as transfer ref and account number, are ignored.
                var items = Transfers.Values
                    .Where(t => t.DistributorRef == Text(body, "DistributorRef"))
                    .Select(t => new { ResultCode = 1, ErrorCodes = new object[0], TransferRecord = Record(t) });
                return Answer(new { ResultCode = 1, ErrorCodes = new object[0], Items = items });
            });
        }

        private static object Price(Product product, decimal sendValue)
        {
            // Fees here are always zero and the send currency is fixed as SAR, whereas DingConnect
            // reports the product's fees and the currency of the distributor's account.
            return new { CustomerFee = 0m, DistributorFee = 0m, ReceiveValue = sendValue * product.ReceivePerSend, product.ReceiveCurrencyIso, SendValue = sendValue, SendCurrencyIso = "SAR" };
        }

        private static object Record(Transfer t)
        {
            return new
            {
                TransferId = new { t.TransferRef, t.DistributorRef },
                t.SkuCode,
                t.AccountNumber,
                t.ProcessingState,
                Price = new { ReceiveValue = t.ReceiveValue, t.ReceiveCurrencyIso, SendValue = t.SendValue, SendCurrencyIso = "SAR" }
            };
        }

        private static bool In(string list, string value)
        {
            return string.IsNullOrEmpty(list) || list.Split(',').Contains(value);
        }

        private static IResult Error(string code, string context)
        {
            return Results.Json(new { ResultCode = 2, ErrorCodes = new[] { new { Code = code, Context = context } } }, new JsonSerializerOptions(), statusCode: 400);
        }

        private static IResult Answer(object response)
        {
            return Results.Json(response, new JsonSerializerOptions());
        }

        private static string Text(JsonElement body, string name)
        {
            return body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }
    }
}
