/*
 * Order-reminder email data built from a client, phone number and refund delay through the
 * constructor.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class OrderReminderEmailData
    {
        public Client Client { get; set; }
        public string PhoneNumber { get; set; }
        public int RefundDelay { get; set; }

        public OrderReminderEmailData(Client client, string phoneNumber, int refundDelay)
        {
            Client = client;
            PhoneNumber = phoneNumber;
            RefundDelay = refundDelay;
        }

        /// <summary>
        /// Not set by the constructor; stays 0 unless assigned separately after construction.
        /// </summary>
        public int RefundMoneyAfterReminderDelay { get; set; }
    }
}
