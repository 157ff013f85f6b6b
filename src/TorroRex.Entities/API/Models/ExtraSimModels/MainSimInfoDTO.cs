/*
 * Main SIM summary: its MSISDN and the primary plan entity.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.ExtraSimModels
{
    public class MainSimInfoDTO
    {
        public string MSISDN { get; set; }
        public PrimaryPlan PrimaryPlan { get; set; }
    }
}
