/*
 * Pairs a customer identifier string with one additional property object, both as plain settable
 * fields.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class CustomerInfo
    {
        public string CustomerId { get; set; }
        public TorroRex.Entities.API.Models.HuaweiModels.Common.SimpleProperty additionalProperty { get; set; }
    }
}
