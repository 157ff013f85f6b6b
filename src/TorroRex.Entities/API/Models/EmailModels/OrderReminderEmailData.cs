using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class OrderReminderEmailData
    {
        public Client Client { get; set; }
        public string PhoneNumber { get; set; }
        public int RefundMoneyAfterReminderDelay { get; set; }

        public OrderReminderEmailData(Client client, string phoneNumber, int refundMoneyAfterReminderDelay)
        {
            Client = client;
            PhoneNumber = phoneNumber;
            RefundMoneyAfterReminderDelay = refundMoneyAfterReminderDelay;
        }
    }
}
