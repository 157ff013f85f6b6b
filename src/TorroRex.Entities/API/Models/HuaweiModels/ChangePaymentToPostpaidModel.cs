/*
 * Builds the account data for moving a subscriber to postpaid, using the client, the subscriber
 * record, the target primary plan and the global settings. The account Id and code both come from
 * the subscriber's AcctId. The names and email come from the client. The credit limit is the
 * plan's limit multiplied by a factor from the settings.
 */
using System.Collections.Generic;
using System.Globalization;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.SubscriberServices;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class ChangePaymentToPostpaidModel
    {
        public string AcctId { get; set; }
        public string AcctCode { get; set; }
        public string AcctStatus { get; set; }
        public string AcctName { get; set; }
        public AccountTitle Title { get; set; }
        public PersonName Name { get; set; }
        public string Email { get; set; }
        public string ServiceNum { get; set; }
        public decimal InitialBalance { get; set; }
        public decimal CreditLimit { get; set; }
        public string AcctPayMethod { get; set; }

        public ChangePaymentToPostpaidModel(Client client, SubscriberInfo subscriber, PrimaryPlan primaryPlan, Dictionary<SettingsType, string> settings)
        {
            AcctId = subscriber.AcctId.ToString();
            AcctCode = subscriber.AcctId.ToString();
            AcctStatus = "1";
            // If one name part is null or empty, Trim removes the space left between the parts.
            AcctName = $"{client.FirstName} {client.LastName}".Trim();
            // The title is set to Mr whatever the client's details are.
            Title = AccountTitle.Mr;
            Name = new PersonName { FirstName = client.FirstName, LastName = client.LastName };
            Email = client.Email;
            ServiceNum = subscriber.ServiceNumber;
            InitialBalance = 0;
            // Throws if HuaweiModelToPriceFactor is missing or is not an invariant-culture number.
            // Example: a plan limit of 100 with a factor of 1000 gives 100000.
            CreditLimit = primaryPlan.CreditLimit * decimal.Parse(settings[SettingsType.HuaweiModelToPriceFactor], CultureInfo.InvariantCulture);
            AcctPayMethod = "1";
        }

        public enum AccountTitle
        {
            Mr = 1,
            Mrs = 2,
            Ms = 3
        }

        public class PersonName
        {
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public string LastName { get; set; }
        }
    }
}
