/*
 * CustomerId is nullable, so a response may carry only a message.
 */
namespace TorroRex.Entities.API.Models.Prireno
{
    public class CreateCustomerResponse
    {
        public int? CustomerId { get; set; }
        public string Message { get; set; }
    }
}
