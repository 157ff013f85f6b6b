/*
 * Refund request query with an optional client id and approval flag.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class RefundRequestParameters : WebParameters
    {
        public int? ClientId { get; set; }
        public bool? IsApproved { get; set; }
    }
}
