// Stand-in for Absher (the national digital identity and biometric verification service, a sign-in service): OAuth2
// client-credentials tokens, biometric verification requests kept with their state, and mobile number updates. The
// project's Absher paths start with "/", so they resolve at the root of the stand-ins, not under /absher/. Answers
// other than the token are JWTs whose payload is the camelCase JSON BaseAbsherService decodes.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    public static class AbsherStandIn
    {
        public class Verification
        {
            public string TransactionId { get; set; }
            public string PersonId { get; set; }
            public string MSISDN { get; set; }
            public string ServiceName { get; set; }
            // PENDING until the person answers in the Absher app (tests set COMPLETED, REJECTED or EXPIRED)
            public string Status { get; set; }
        }

        // access tokens handed out
        public static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();
        // transaction ID -> verification request
        public static readonly ConcurrentDictionary<string, Verification> Verifications = new ConcurrentDictionary<string, Verification>();
        // person ID -> mobile number Absher holds for the person
        public static readonly ConcurrentDictionary<string, string> Mobiles = new ConcurrentDictionary<string, string>();

        public static void MapAbsher(this WebApplication app)
        {
            app.MapPost("/authorization/oauth2/token", async (HttpRequest request) =>
            {
                var authorization = request.Headers.Authorization.ToString();
                var credentials = authorization.StartsWith("Basic ") ? Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':') : new string[0];
                // Any Basic header whose client id and secret are both non-empty gets a token
                // here, whereas Absher itself accepts only the credentials of its registered
                // client.
                if (credentials.Length != 2 || credentials.Any(string.IsNullOrEmpty) || !request.HasFormContentType || (await request.ReadFormAsync())["grant_type"] != "client_credentials")
                {
                    return Results.Json(new { error = "invalid_client" }, statusCode: 401);
                }
                var token = Guid.NewGuid().ToString("N");
                Tokens[token] = credentials[0];
                return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600 });
            });

            app.MapPost("/digital-card/v1/biometric-verification", (HttpRequest request, JsonElement body) =>
            {
                if (!Authorized(request))
                {
                    return Results.StatusCode(401);
                }
                var verification = new Verification
                {
                    TransactionId = Guid.NewGuid().ToString(),
                    PersonId = Text(body, "PersonId"),
                    MSISDN = Text(body, "MSISDN"),
                    ServiceName = Text(body, "ServiceName"),
                    Status = "PENDING"
                };
                if (string.IsNullOrEmpty(verification.PersonId))
                {
                    return Jwt(new { requestStatus = "INVALID_REQUEST" }, 400);
                }
                Verifications[verification.TransactionId] = verification;
                return Jwt(new
                {
                    serviceName = verification.ServiceName,
                    transactionId = verification.TransactionId,
                    boarderId = verification.PersonId,
                    absherIndividualAppDeepLink = "absher://biometric-verification/" + verification.TransactionId,
                    requestStatus = "CREATED"
                });
            });

            app.MapGet("/digital-card/v1/biometric-verification", (HttpRequest request, string transactionId) =>
            {
                if (!Authorized(request))
                {
                    return Results.StatusCode(401);
                }
                return transactionId != null && Verifications.TryGetValue(transactionId, out var verification)
                    ? Jwt(new { transactionId, verificationStatus = verification.Status, personId = verification.PersonId })
                    : Jwt(new { transactionId, verificationStatus = "FAILED" }, 404);
            });

            app.MapPost("/Biometric_Verification/v1/update", (JsonElement body) =>
            {
                var personId = Text(body, "PersonId");
                var msisdn = Text(body, "MSISDN");
                if (string.IsNullOrEmpty(personId) || string.IsNullOrEmpty(msisdn))
                {
                    return Jwt(new { status = "FAILED", message = "Person ID and mobile number are required" }, 400);
                }
                Mobiles[personId] = msisdn;
                return Jwt(new { status = "SUCCESS", message = "Mobile number updated" });
            });
        }

        private static bool Authorized(HttpRequest request)
        {
            var authorization = request.Headers.Authorization.ToString();
            // A token handed out here stays valid for as long as the process runs, although the
            // token answer announces expires_in 3600; an OAuth2 token with that lifetime stops
            // being accepted after the hour.
            return authorization.StartsWith("Bearer ") && Tokens.ContainsKey(authorization.Substring(7));
        }

        // An unsigned JWT carrying the answer as its payload.
        private static IResult Jwt(object payload, int statusCode = 200)
        {
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=');
            var token = Part("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Part(JsonSerializer.Serialize(payload)) + ".";
            return Results.Text(token + "unsigned", "application/jwt", statusCode: statusCode);
        }

        private static string Text(JsonElement body, string name)
        {
            return body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }
    }
}
