/*
 * Deep-link event parameters: the base constructor adds client id and msisdn, then page and url
 * are stored as callback keys, even when they are null.
 */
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
    }
}
