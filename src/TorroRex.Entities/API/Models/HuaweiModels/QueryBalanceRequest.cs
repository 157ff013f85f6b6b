/*
 * Request whose only field is the phone number for a balance query.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class QueryBalanceRequest
    {
        public string PhoneNumber { get; set; }
    }
}
