using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.Adjust
{
    // A deep-link visit reported to the ad service.
    public class AdjustEventDeepLinkingParameters : AdjustEventParameters
    {
        public AdjustEvent DeepLinkingEvent { get; set; }
        public int DeepLinkingClientId { get; set; }
        public string Msisdn { get; set; }
        public string Page { get; set; }
        public string Url { get; set; }

        public AdjustEventDeepLinkingParameters(AdjustEvent adjustEvent, int clientId, string msisdn, string page, string url)
        {
            DeepLinkingEvent = adjustEvent;
            DeepLinkingClientId = clientId;
            Msisdn = msisdn;
            Page = page;
            Url = url;
        }
    }
}
