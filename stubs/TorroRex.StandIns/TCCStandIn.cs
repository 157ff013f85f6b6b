// Stand-in for the CST 330330 complaints registry (TCC, JSON over HTTP, base URL TCCConfig:EndPoint): POST
// /tcc/threeThirty/complaint/addComplaint with the operator's Basic token. It keeps every complaint it is sent and answers
// code 1 with the complaint's tracking number (TCN), code 10 when the operator's TCN was already used.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class TCCStandIn
    {
        public static readonly ConcurrentDictionary<string, JsonElement> Complaints = new ConcurrentDictionary<string, JsonElement>();

        public static void MapTCC(this WebApplication app)
        {
            app.MapPost("/tcc/threeThirty/complaint/addComplaint", async (HttpContext context) =>
            {
                if (!context.Request.Headers.Authorization.ToString().StartsWith("Basic ") || context.Request.Headers.Authorization.ToString().Length <= "Basic ".Length)
                {
                    return Results.StatusCode(401);
                }
                var complaint = await JsonSerializer.DeserializeAsync<JsonElement>(context.Request.Body);
                string operatorTcn = complaint.TryGetProperty("OperatorTcn", out var tcn) ? tcn.GetString() : null;
                if (string.IsNullOrEmpty(operatorTcn) || !Complaints.TryAdd(operatorTcn, complaint))
                {
                    return Results.Json(new { Code = 10, Message = "Duplicate or missing operator TCN" }, new JsonSerializerOptions());
                }
                return Results.Json(new { Code = 1, Tcn = "TCC-" + operatorTcn }, new JsonSerializerOptions());
            });
        }
    }
}
