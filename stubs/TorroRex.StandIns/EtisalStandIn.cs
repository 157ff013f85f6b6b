// Stand-in for Etisal, the operator's trouble-ticket system (JSON over HTTP): the OAuth token endpoint of the old base
// address (/etisal-old/Token, client EtisalOld) and, behind its bearer tokens, CreateTT, GetAllTTByNumber, GetTTByID and
// GetAllTTPaths (/etisal/…, client Etisal). It keeps the tickets it is sent and answers from them; the ticket paths
// (request type, line type, main and sub requests) are the ones a test registers in EtisalStandIn.Paths.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class EtisalStandIn
    {
        private const string WRONG_TICKET = "Wrong TT ID or Mobile Number!";
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = null };
        private static readonly ConcurrentDictionary<string, DateTime> Tokens = new ConcurrentDictionary<string, DateTime>();
        private static long _lastTicket;

        public static readonly ConcurrentDictionary<string, EtisalTicket> Tickets = new ConcurrentDictionary<string, EtisalTicket>();
        public static readonly ConcurrentBag<EtisalPath> Paths = new ConcurrentBag<EtisalPath>();

        public static void MapEtisal(this WebApplication app)
        {
            app.MapPost("/etisal-old/Token", async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                if (form["grant_type"] != "password" || string.IsNullOrEmpty(form["username"]) || string.IsNullOrEmpty(form["password"]))
                {
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                }
                string token = Guid.NewGuid().ToString("N");
                var expires = DateTime.UtcNow.AddDays(1);
                Tokens[token] = expires;
                return Results.Json(new Dictionary<string, object>
                {
                    ["access_token"] = token,
                    ["token_type"] = "bearer",
                    ["expires_in"] = 86399,
                    [".expires"] = expires.ToString("o")
                });
            });

            app.MapPost("/etisal/CreateTT", (HttpContext context) => Authorized(context, body =>
            {
                var ticket = JsonSerializer.Deserialize<EtisalTicket>(body, Json);
                if (string.IsNullOrEmpty(ticket?.MobileNumber) || string.IsNullOrEmpty(ticket.RequestType) || string.IsNullOrEmpty(ticket.MainRequest))
                {
                    return Results.Json(new { Message = "Wrong Mobile Number or missing ticket path" }, Json, statusCode: 400);
                }
                ticket.Id = "RBM" + Interlocked.Increment(ref _lastTicket).ToString().PadLeft(10, '0');
                ticket.Status = "Open";
                ticket.StatusAr = "مفتوحة";
                ticket.CreationDateTime = DateTime.UtcNow;
                Tickets[ticket.Id] = ticket;
                return Results.Json(new { Response = "Ticket created successfully", TicketID = ticket.Id }, Json);
            }));

            app.MapGet("/etisal/GetAllTTByNumber", (HttpContext context) => Authorized(context, body =>
            {
                string number = JsonDocument.Parse(body).RootElement.GetProperty("MobileNumber").GetString();
                var tickets = Tickets.Values.Where(t => t.MobileNumber == number).OrderBy(t => t.Id).ToList();
                return tickets.Count == 0
                    ? Results.Content(JsonSerializer.Serialize(new { Message = WRONG_TICKET }), "application/json", null, 400)
                    : Results.Json(tickets, Json);
            }));

            app.MapGet("/etisal/GetTTByID", (HttpContext context) => Authorized(context, body =>
            {
                var query = JsonDocument.Parse(body).RootElement;
                var ticket = Tickets.GetValueOrDefault(query.GetProperty("TicketID").GetString() ?? "");
                return ticket == null || ticket.MobileNumber != query.GetProperty("MobileNumber").GetString()
                    ? Results.Content(JsonSerializer.Serialize(new { Message = WRONG_TICKET }), "application/json", null, 400)
                    : Results.Json(ticket, Json);
            }));

            app.MapGet("/etisal/GetAllTTPaths", (HttpContext context) => Authorized(context, body =>
                Results.Json(Paths.OrderBy(p => p.Id).ToList(), Json)));
        }

        private static async Task<IResult> Authorized(HttpContext context, Func<string, IResult> answer)
        {
            string header = context.Request.Headers.Authorization.ToString();
            string token = header.StartsWith("Bearer ") ? header.Substring("Bearer ".Length) : null;
            if (token == null || !Tokens.TryGetValue(token, out var expires) || expires <= DateTime.UtcNow)
            {
                return Results.Json(new { Message = "Authorization has been denied for this request." }, Json, statusCode: 401);
            }
            using var reader = new StreamReader(context.Request.Body);
            return answer(await reader.ReadToEndAsync());
        }
    }

    public class EtisalTicket
    {
        public string Id { get; set; }
        public string MobileNumber { get; set; }
        public short Channel { get; set; }
        public string ClientName { get; set; }
        public string RequestType { get; set; }
        public string LineType { get; set; }
        public string MainRequest { get; set; }
        public string SubRequest1 { get; set; }
        public string SubRequest2 { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ContactNumber { get; set; }
        public string Status { get; set; }
        public string StatusAr { get; set; }
        public DateTime CreationDateTime { get; set; }
    }

    public class EtisalPath
    {
        public int Id { get; set; }
        public string RequestType { get; set; }
        public string RequestTypeAr { get; set; }
        public string LineType { get; set; }
        public string LineTypeAr { get; set; }
        public string MainRequest { get; set; }
        public string MainRequestAr { get; set; }
        public string SubRequest1 { get; set; }
        public string SubRequest1Ar { get; set; }
        public string SubRequest2 { get; set; }
        public string SubRequest2Ar { get; set; }
    }
}
