/*
 * Wraps the details of one balance adjustment.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.ArServices
{
    public class AdjustmentResult
    {
        public AdjustmentInfo AdjustmentInfo { get; set; }
    }
}
