/*
 * A phone number and the new offering id for it.
 */
namespace TorroRex.Entities.Database.Models
{
    public class ChangeOffering
    {
        public string PhoneNumber { get; set; }
        public string NewOfferId { get; set; }
    }
}
