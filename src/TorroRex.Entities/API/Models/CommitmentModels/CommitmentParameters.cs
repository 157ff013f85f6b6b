/*
 * Commitment list query parameters, adding an optional plan id to the base web parameters.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.Models.CommitmentModels
{
    public class CommitmentParameters : WebParameters
    {
        public int? PlanId { get; set; }
    }
}
