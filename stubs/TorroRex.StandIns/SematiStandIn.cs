// Stand-in for Semati (the national sign-in and person information service): login, mobile verification and
// eligibility, answered from the users and people the tests register here, in the shape BaseSematiService parses.
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class SematiStandIn
    {
        // user name -> password
        public static readonly ConcurrentDictionary<string, string> Users = new ConcurrentDictionary<string, string>();
        // person ID -> the mobile number (with country code) registered to that person
        public static readonly ConcurrentDictionary<string, string> People = new ConcurrentDictionary<string, string>();
        // login tokens handed out
        public static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();

        public static void MapSemati(this WebApplication app)
        {
            var semati = app.MapGroup("/semati");

            semati.MapPost("/api/login", (JsonElement body) =>
            {
                var tcn = Text(body, "OperatorTCN");
                if (string.IsNullOrEmpty(Text(body, "ApiKey")))
                {
                    return Answer(new { Code = 711, Message = "API key is wrong", TCN = tcn });
                }
                var user = Text(body, "UserName") ?? "";
                if (!Users.TryGetValue(user, out var password) || password != Text(body, "Password"))
                {
                    return Answer(new { Code = 602, Message = "No hit", TCN = tcn });
                }
                var token = Guid.NewGuid().ToString("N");
                Tokens[token] = user;
                return Answer(new { Code = 600, Message = "Success", TCN = tcn, Token = token });
            });

            semati.MapPost("/api/mobile/verify", (JsonElement body) =>
            {
                var tcn = Text(body, "OperatorTCN");
                if (string.IsNullOrEmpty(Text(body, "ApiKey")))
                {
                    return Answer(new { Code = 711, Message = "API key is wrong", TCN = tcn });
                }
                if (!People.TryGetValue(Text(body, "PersonId") ?? "", out var mobile))
                {
                    return Answer(new { Code = 747, Message = "Person is not found", TCN = tcn });
                }
                return mobile == Text(body, "MobileNumber")
                    ? Answer(new { Code = 1200, Message = "Mobile number matched", TCN = tcn })
                    : Answer(new { Code = 1201, Message = "Mobile number not matched", TCN = tcn });
            });

            semati.MapPost("/api/eligibility", (JsonElement body) =>
            {
                var tcn = Text(body, "OperatorTCN");
                return People.ContainsKey(Text(body, "PersonId") ?? "")
                    ? Answer(new { Code = 600, Message = "Eligible", TCN = tcn })
                    : Answer(new { Code = 605, Message = "Not eligible", TCN = tcn });
            });
        }

        // Semati answers in PascalCase, as the project's models are named.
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
