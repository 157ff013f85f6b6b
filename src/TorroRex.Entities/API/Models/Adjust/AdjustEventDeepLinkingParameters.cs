using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventDeepLinkingParameters : AdjustEventParameters
    {
        public AdjustEventDeepLinkingParameters(AdjustEvent adjustEvent, int clientId, string msisdn, string page, string url)
            : base(adjustEvent, clientId, msisdn)
        {
            CallbackParameters["page"] = page;
            CallbackParameters["url"] = url;
        }

        public AdjustEvent DeepLinkingEvent { get; set; }

        public int DeepLinkingClientId { get; set; }

        public string Msisdn { get; set; }

        public string Page { get; set; }

        public string Url { get; set; }
    }
}
