// Stand-in for the sales app (the operator's sales back office): promissory notes (created, checked, cancelled; a
// test signs one with Sign), SIM information for the lines the tests register, and, at the root (/api/Sales/...),
// e-invoices (generateEInvoice) and the add-ons (getEligibleAddons, JSON) and primary plans (getEligiblePlans,
// answered as a BSS message) on sale, which are the offerings the tests register.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class SalesAppStandIn
    {
        public class Note
        {
            public string NoteId { get; set; }
            public string OrderId { get; set; }
            public string MSISDN { get; set; }
            public string NationalId { get; set; }
            public string Status { get; set; }
        }

        public class Sim
        {
            public string MSISDN { get; set; }
            public string ICCID { get; set; }
            public bool IsESIM { get; set; }
            public string ActivationCode { get; set; }
            public List<Sim> ExtraSims { get; set; } = new List<Sim>();
        }

        public class Offering
        {
            public string Id { get; set; }
            public string NameEn { get; set; }
            public string OfferingStatus { get; set; }
            public DateTime? ExpireDate { get; set; }
            public decimal MonthlyCost { get; set; }
            public decimal OneTimeCost { get; set; }
        }

        // offering id -> add-on on sale
        public static readonly ConcurrentDictionary<string, Offering> Addons = new ConcurrentDictionary<string, Offering>();
        // offering id -> primary plan on sale
        public static readonly ConcurrentDictionary<string, Offering> Plans = new ConcurrentDictionary<string, Offering>();
        // note id -> note
        public static readonly ConcurrentDictionary<string, Note> Notes = new ConcurrentDictionary<string, Note>();
        // main line (national form, 5XXXXXXXX) -> its SIM and extra SIMs (an extra SIM's number answers for that SIM)
        public static readonly ConcurrentDictionary<string, Sim> Sims = new ConcurrentDictionary<string, Sim>();
        // file name -> invoice as generated
        public static readonly ConcurrentDictionary<string, Dictionary<string, object>> Invoices = new ConcurrentDictionary<string, Dictionary<string, object>>();

        private static int _invoiceNumber;

        // The customer signs the note in the sales app.
        public static void Sign(string noteId)
        {
            Notes[noteId].Status = "Active";
        }

        public static void MapSalesApp(this WebApplication app)
        {
            var sales = app.MapGroup("/salesapp");
            sales.AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Headers.Authorization.ToString().StartsWith("Bearer ") ? await next(context) : Results.StatusCode(401));

            sales.MapPost("/api/promissory-notes/create", (JsonElement body) =>
            {
                var note = new Note
                {
                    NoteId = Guid.NewGuid().ToString("N"),
                    OrderId = Text(body, "OrderId"),
                    MSISDN = Text(body, "MSISDN"),
                    NationalId = Text(body, "NationalId"),
                    Status = "Pending"
                };
                if (string.IsNullOrEmpty(note.OrderId) || string.IsNullOrEmpty(note.NationalId))
                {
                    return Results.BadRequest(new { status = "Missing order or national ID" });
                }
                Notes[note.NoteId] = note;
                return Results.Json(new { note_id = note.NoteId, status = note.Status });
            });

            sales.MapPost("/api/promissory-notes/status", (JsonElement body) =>
                Notes.TryGetValue(Text(body, "ReferenceId") ?? "", out var note)
                    ? Results.Json(new { status = note.Status })
                    : Results.Json(new { status = "Note Not Found" }, statusCode: 404));

            sales.MapPost("/api/promissory-notes/cancel", (JsonElement body) =>
            {
                if (!Notes.TryGetValue(Text(body, "ReferenceId") ?? "", out var note))
                {
                    return Results.Json(new { status = "Note Not Found" }, statusCode: 404);
                }
                if (note.Status != "Pending")
                {
                    return Results.Json(new { status = "Failed to Cancel Note" });
                }
                note.Status = "Cancelled";
                return Results.Json(new { status = note.Status });
            });

            sales.MapPost("/api/Sales/getSimInfo", (JsonElement body) =>
            {
                var msisdn = Text(body, "MSISDN") ?? "";
                var sim = Sims.TryGetValue(msisdn, out var main) ? main : Sims.Values.SelectMany(s => s.ExtraSims).FirstOrDefault(e => e.MSISDN == msisdn);
                if (sim == null)
                {
                    return Results.Json(new { message = "MSISDN not found" }, statusCode: 404);
                }
                return Results.Json(new
                {
                    MSISDN = sim.MSISDN,
                    ICCID = sim.ICCID,
                    IsESIM = sim.IsESIM ? 1 : 0,
                    ActivationCode = sim.ActivationCode,
                    extraSIMs = sim.ExtraSims.Select(e => new { e.MSISDN, e.ICCID, IsESIM = e.IsESIM ? 1 : 0 })
                });
            });

            sales.MapGet("/einvoices/{fileName}", (string fileName) =>
                Invoices.TryGetValue(fileName, out var invoice) ? Results.Json(invoice) : Results.NotFound());

            app.MapPost("/api/Sales/getEligibleAddons", () => Results.Json(Addons.Values));

            app.MapPost("/api/Sales/getEligiblePlans", () => Results.Text(
                "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body><QueryAvailablePrimaryOfferingRspMsg>" +
                "<RspHeader><ReturnCode>0000</ReturnCode><ReturnMsg>success</ReturnMsg></RspHeader>" +
                string.Concat(Plans.Values.Select(p => $"<PrimaryOffering><OfferingId>{p.Id}</OfferingId><OfferingName>{System.Security.SecurityElement.Escape(p.NameEn)}</OfferingName>" +
                    $"<OfferingStatus>{p.OfferingStatus}</OfferingStatus><MonthlyCost>{p.MonthlyCost}</MonthlyCost><OneTimeCost>{p.OneTimeCost}</OneTimeCost></PrimaryOffering>")) +
                "</QueryAvailablePrimaryOfferingRspMsg></soapenv:Body></soapenv:Envelope>", "text/xml"));

            app.MapPost("/api/Sales/generateEInvoice", (HttpRequest request, JsonElement body) =>
            {
                if (!request.Headers.Authorization.ToString().StartsWith("Bearer "))
                {
                    return Results.StatusCode(401);
                }
                var items = body.TryGetProperty("Items", out var list) && list.ValueKind == JsonValueKind.Array ? list.GetArrayLength() : 0;
                if (items == 0)
                {
                    return Results.BadRequest(new { message = "An invoice needs items" });
                }
                var total = body.GetProperty("TotalAmount").GetDecimal();
                var vat = body.GetProperty("VATAmount").GetDecimal();
                var number = "INV-" + System.Threading.Interlocked.Increment(ref _invoiceNumber).ToString("D6");
                var invoice = new Dictionary<string, object>
                {
                    ["InvoiceNumber"] = number,
                    ["InvoiceDate"] = body.GetProperty("InvoiceDate").GetDateTime(),
                    ["TotalAmount"] = total,
                    ["VATAmount"] = vat,
                    ["TotalAmountWithVat"] = total + vat,
                    ["FileName"] = number + ".pdf",
                    ["Items"] = JsonSerializer.Deserialize<object>(list.GetRawText())
                };
                Invoices[number + ".pdf"] = invoice;
                return Results.Json(invoice);
            });
        }

        private static string Text(JsonElement body, string name)
        {
            return body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }
    }
}
