/*
 * Order-cancellation email data whose single constructor requires the client, so no parameterless
 * construction is possible.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class OrderCancellationEmailData
    {
        public Client Client { get; set; }

        public OrderCancellationEmailData(Client client)
        {
            Client = client;
        }
    }
}
