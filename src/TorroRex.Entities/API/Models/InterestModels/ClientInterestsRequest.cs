/*
 * List of interest ids that starts empty rather than null.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.InterestModels
{
    public class ClientInterestsRequest
    {
        public List<int> Interests { get; set; } = new List<int>();
    }
}
