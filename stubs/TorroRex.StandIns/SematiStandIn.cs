// Stand-in for Semati (the national sign-in and person information service): login, mobile verification,
// eligibility, the individual component (numbers and SIMs registered to a person) and client activation through
// Nafath (a transaction the person answers in the app, then its token from the gateway), answered from the users,
// people, persons and answers the tests register here and what the requests create, in the shape BaseSematiService parses.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TorroRex.StandIns
{
    /// <summary>
    /// Any non-empty API key passes this check and the same checks of the mobile and individual
    /// endpoints in this stub, unlike Semati, which refuses a key it did not issue.
    /// </summary>
    public static class SematiStandIn
    {
        // user name -> password
        public static readonly ConcurrentDictionary<string, string> Users = new ConcurrentDictionary<string, string>();
        // person ID -> the mobile number (with country code) registered to that person
        public static readonly ConcurrentDictionary<string, string> People = new ConcurrentDictionary<string, string>();
        // login tokens handed out
        public static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();
        // person ID -> the person's registry record, for the individual component
        public static readonly ConcurrentDictionary<string, Person> Persons = new ConcurrentDictionary<string, Person>();
        // mobile number (with country code) -> the line registered to a person
        public static readonly ConcurrentDictionary<string, Line> Lines = new ConcurrentDictionary<string, Line>();
        // person IDs eligible for prepaid lines only
        public static readonly ConcurrentDictionary<string, bool> PrepaidOnly = new ConcurrentDictionary<string, bool>();
        public static int NumbersPerPerson = 20;
        // person ID -> what the person answers in the Nafath app ("completed" or "denied"); no answer keeps it pending
        public static readonly ConcurrentDictionary<string, string> Answers = new ConcurrentDictionary<string, string>();
        // transaction ID -> the activation the person is asked for
        public static readonly ConcurrentDictionary<string, Activation> Activations = new ConcurrentDictionary<string, Activation>();

        public class Person
        {
            public int NationalityCode { get; set; }
            public string First { get; set; }
            public string Father { get; set; }
            public string Grandfather { get; set; }
            public string Family { get; set; }
            public string TrFirst { get; set; }
            public string TrFather { get; set; }
            public string TrGrandfather { get; set; }
            public string TrFamily { get; set; }
            public string Gender { get; set; }
            public string Birthdate { get; set; }
        }

        public class Line
        {
            public string PersonId { get; set; }
            public int SubscriptionType { get; set; }
            public List<string> Iccids { get; set; } = new List<string>();
        }

        public class Activation
        {
            public string PersonId { get; set; }
            public string Nationality { get; set; }
            public string Service { get; set; }
            public string MSISDN { get; set; }
            public string Random { get; set; }
            public string Status { get; set; }
        }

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
                var personId = Text(body, "PersonId") ?? "";
                if (Persons.TryGetValue(personId, out var person) && (!body.TryGetProperty("NationalityCode", out var nationality) || nationality.GetInt32() != person.NationalityCode))
                {
                    return Answer(new { Code = 718, Message = "Invalid nationality", TCN = tcn });
                }
                var postpaid = body.TryGetProperty("Mobile", out var mobile) && mobile.TryGetProperty("SubscriptionType", out var type) && type.GetInt32() == 11;
                return People.ContainsKey(personId) && !(postpaid && PrepaidOnly.ContainsKey(personId))
                    ? Answer(new { Code = 600, Message = "Eligible", TCN = tcn })
                    : Answer(new { Code = 605, Message = "Not eligible", TCN = tcn });
            });

            semati.MapPost("/api/individual/{action}", (string action, JsonElement body) =>
            {
                var tcn = Text(body, "OperatorTCN");
                var personId = Text(body, "PersonId") ?? "";
                var mobile = Text(body, "MobileNumber") ?? "";
                if (string.IsNullOrEmpty(Text(body, "ApiKey")))
                {
                    return Answer(new { Code = 711, Message = "API key is wrong", TCN = tcn });
                }
                if (!Persons.TryGetValue(personId, out var person))
                {
                    return Answer(new { Code = 747, Message = "Person is not found", TCN = tcn });
                }
                if (!body.TryGetProperty("NationalityCode", out var nationality) || nationality.GetInt32() != person.NationalityCode)
                {
                    return Answer(new { Code = 718, Message = "Invalid nationality", TCN = tcn });
                }
                var iccids = body.TryGetProperty("Sims", out var sims) && sims.ValueKind == JsonValueKind.Array
                    ? sims.EnumerateArray().Select(x => Text(x, "ICCID")).Where(x => x != null).ToList()
                    : new List<string>();
                Lines.TryGetValue(mobile, out var line);
                switch (action)
                {
                    case "new-number":
                    case "transfer-number":
                        if (line != null || Lines.Values.Count(l => l.PersonId == personId) >= NumbersPerPerson)
                        {
                            return Answer(new { Code = 605, Message = "Not eligible", TCN = tcn });
                        }
                        Lines[mobile] = new Line { PersonId = personId, SubscriptionType = body.GetProperty("SubscriptionType").GetInt32(), Iccids = iccids };
                        break;
                    case "new-sim":
                    case "sim-replacement":
                    case "cancel-number":
                    case "terminate-line":
                        if (line == null || line.PersonId != personId)
                        {
                            return Answer(new { Code = 605, Message = "Number is not registered to the person", TCN = tcn });
                        }
                        if (action == "new-sim")
                        {
                            line.Iccids.AddRange(iccids);
                        }
                        else if (action == "sim-replacement")
                        {
                            line.Iccids = iccids;
                        }
                        else if (action == "terminate-line" && iccids.Count > 0)
                        {
                            line.Iccids.RemoveAll(iccids.Contains);
                        }
                        else
                        {
                            Lines.TryRemove(mobile, out _);
                        }
                        break;
                    default:
                        return Results.NotFound();
                }
                return Answer(new { Code = 600, Message = "Success", TCN = tcn, Person = person });
            });

            // Nafath: the person is asked to approve the service.
            semati.MapPost("/api/v2/client/authorize/", (JsonElement body) =>
            {
                var personId = Text(body, "PersonId");
                if (string.IsNullOrEmpty(personId) || string.IsNullOrEmpty(Text(body, "Service")))
                {
                    return Answer(new { Status = "400-N008", Message = "Request model is invalid" });
                }
                var transId = Guid.NewGuid().ToString();
                var random = Random.Shared.Next(10, 100).ToString();
                Activations[transId] = new Activation { PersonId = personId, Nationality = Text(body, "Nationality"), Service = Text(body, "Service"), MSISDN = Text(body, "MSISDN"), Random = random };
                return Answer(new { TransId = transId, Random = random });
            });

            // The gateway: -2 while the person has not answered, 0 with the token once answered.
            app.MapPost("/semati-gateway/api/Semati/checkStatus", (JsonElement body) =>
            {
                var transId = Text(body, "TransactionId") ?? "";
                if (!Activations.TryGetValue(transId, out var activation))
                {
                    return Answer(new { code = -1 });
                }
                if (activation.Status == null && Answers.TryGetValue(activation.PersonId, out var answer))
                {
                    activation.Status = answer;
                }
                if (activation.Status == null)
                {
                    return Answer(new { code = -2 });
                }
                var payload = JsonSerializer.Serialize(new { status = activation.Status, PersonId = long.Parse(activation.PersonId), transId, ServiceName = activation.Service });
                var token = $"{Base64Url("{\"alg\":\"none\"}")}.{Base64Url(payload)}.";
                return Answer(new { code = 0, payload = new { token, transId } });
            });
        }

        // Semati answers in PascalCase, as the project's models are named.
        private static IResult Answer(object response)
        {
            return Results.Json(response, new JsonSerializerOptions());
        }

        private static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static string Text(JsonElement body, string name)
        {
            return body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }
    }
}
