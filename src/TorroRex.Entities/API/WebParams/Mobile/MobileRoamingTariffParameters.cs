/*
 * Mobile roaming tariff filter by country and operator, without paging.
 */
namespace TorroRex.Entities.API.WebParams.Mobile
{
    public class MobileRoamingTariffParameters
    {
        public string Country { get; set; }
        public string Operator { get; set; }
    }
}
