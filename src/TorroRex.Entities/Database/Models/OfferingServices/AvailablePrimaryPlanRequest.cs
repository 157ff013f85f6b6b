/*
 * A request that carries nothing but an MSISDN string.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class AvailablePrimaryPlanRequest
    {
        public string MSISDN { get; set; }
    }
}
