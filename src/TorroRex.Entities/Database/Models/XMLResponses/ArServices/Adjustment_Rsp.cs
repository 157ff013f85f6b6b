/*
 * Envelope holding the adjustment result message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.ArServices
{
    public class Adjustment_Rsp
    {
        public AdjustmentResultMsg AdjustmentResultMsg { get; set; }
    }
}
