/*
 * Adjustment reply: a result header with a numeric result code, plus the adjustment result.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.ArServices
{
    public class AdjustmentResultMsg
    {
        public TorroRex.Entities.Database.Models.XMLResponses.Common.ResultHeader ResultHeader { get; set; }
        public AdjustmentResult AdjustmentResult { get; set; }
    }
}
