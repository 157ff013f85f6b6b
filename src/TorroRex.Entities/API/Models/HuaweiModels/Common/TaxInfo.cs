/*
 * A tax amount together with a tax rate.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels.Common
{
    public class TaxInfo
    {
        public decimal Amount { get; set; }
        public decimal TaxRate { get; set; }
    }
}
