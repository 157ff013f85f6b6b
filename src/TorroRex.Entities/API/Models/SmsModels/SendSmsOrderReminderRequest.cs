/*
 * Holds the fields for an order reminder SMS, all set together through the constructor.
 */
namespace TorroRex.Entities.API.Models.SmsModels
{
    public class SendSmsOrderReminderRequest
    {
        public string PhoneNumber { get; set; }
        public string Msisdn { get; set; }
        public string FirstName { get; set; }
        public int RefundMoneyAfterReminderDelay { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so callers must supply all four values. Each
        /// argument is copied as given, with no null or range check.
        /// </summary>
        public SendSmsOrderReminderRequest(string phoneNumber, string msisdn, string firstName, int refundMoneyAfterReminderDelay)
        {
            PhoneNumber = phoneNumber;
            Msisdn = msisdn;
            FirstName = firstName;
            RefundMoneyAfterReminderDelay = refundMoneyAfterReminderDelay;
        }
    }
}
