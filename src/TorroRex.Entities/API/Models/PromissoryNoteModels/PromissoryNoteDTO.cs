/*
 * Carries the plan id, number tier, order type and MSISDN for a promissory note.
 */
namespace TorroRex.Entities.API.Models.PromissoryNoteModels
{
    public class PromissoryNoteDTO
    {
        public int PlanId { get; set; }
        public TorroRex.Entities.Enums.NumberTiers NumberTier { get; set; }
        public TorroRex.Entities.Enums.OrderType OrderType { get; set; }
        public string MSISDN { get; set; }
    }
}
