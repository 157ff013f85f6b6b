/*
 * A line's msisdn with one black-list entry and its blocked days as text.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class CallScreenDetailsDto
    {
        public string msisdn { get; set; }
        public CallScreenBlackList BlackList { get; set; }
        public string BlockedDays { get; set; }
    }
}
