/*
 * FAQ query with an optional tag id and an optional status flag.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class FAQViewParameters : WebParameters
    {
        public int? FAQTagId { get; set; }
        public bool? Status { get; set; }
    }
}
