/*
 * One fee item: its code, its original amount as a decimal, and its tax details.
 */
namespace TorroRex.Entities.Database.Models.UtilityServices
{
    public class CalOneOffFeeRspMsgOneOffFeeListOneOffFee
    {
        public string FeeItemCode { get; set; }
        public decimal OriginalAmt { get; set; }
        public TorroRex.Entities.API.Models.HuaweiModels.Common.TaxInfo TaxInfo { get; set; }
    }
}
