/*
 * Reads the old and new balance from an adjustment result, turning a missing level anywhere in the
 * reply into 0.
 */
using TorroRex.Entities.Database.Models.XMLResponses.ArServices;

namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class AdjustmentDTO
    {
        public long OldBalance { get; set; }
        public long NewBalance { get; set; }
        /// <summary>
        /// Always has a value, because it is NewBalance widened to decimal; a new balance of 1500
        /// reads as 1500 here too.
        /// </summary>
        public decimal? NewAmount => NewBalance;

        public AdjustmentDTO(AdjustmentResultMsg response)
        {
            OldBalance = response?.AdjustmentResult?.AdjustmentInfo?.OldBalanceAmt ?? 0;
            NewBalance = response?.AdjustmentResult?.AdjustmentInfo?.NewBalanceAmt ?? 0;
        }
    }
}
