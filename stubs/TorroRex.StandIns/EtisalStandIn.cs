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
                // Any non-empty username and password get a token here, where an OAuth password
                // grant normally checks them against the accounts it knows.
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

            app.MapPost("/etisal/CreateTT", context => Authorized(context, CreateTicket));
            app.MapGet("/etisal/GetAllTTByNumber", context => Authorized(context, TicketsByNumber));
            app.MapGet("/etisal/GetTTByID", context => Authorized(context, TicketById));
            app.MapGet("/etisal/GetAllTTPaths", context => Authorized(context, body => Results.Json(Paths.OrderBy(p => p.Id).ToList(), Json)));
        }

        private static IResult CreateTicket(string body)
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
        }

        private static IResult TicketsByNumber(string body)
        {
            string number = JsonDocument.Parse(body).RootElement.GetProperty("MobileNumber").GetString();
            var tickets = Tickets.Values.Where(t => t.MobileNumber == number).OrderBy(t => t.Id).ToList();
            return tickets.Count == 0 ? WrongTicket() : Results.Json(tickets, Json);
        }

        private static IResult TicketById(string body)
        {
            var query = JsonDocument.Parse(body).RootElement;
            var ticket = Tickets.GetValueOrDefault(query.GetProperty("TicketID").GetString() ?? "");
            return ticket == null || ticket.MobileNumber != query.GetProperty("MobileNumber").GetString() ? WrongTicket() : Results.Json(ticket, Json);
        }

        // Etisal's own answer for an unknown ticket or number, which the back end reads as "no tickets".
        private static IResult WrongTicket()
        {
            return Results.Content(JsonSerializer.Serialize(new { Message = WRONG_TICKET }), "application/json", null, 400);
        }

        private static async Task Authorized(HttpContext context, Func<string, IResult> answer)
        {
            string header = context.Request.Headers.Authorization.ToString();
            string token = header.StartsWith("Bearer ") ? header.Substring("Bearer ".Length) : null;
            IResult result;
            if (token == null || !Tokens.TryGetValue(token, out var expires) || expires <= DateTime.UtcNow)
            {
                result = Results.Json(new { Message = "Authorization has been denied for this request." }, Json, statusCode: 401);
            }
            else
            {
                using var reader = new StreamReader(context.Request.Body);
                result = answer(await reader.ReadToEndAsync());
            }
            await result.ExecuteAsync(context);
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
