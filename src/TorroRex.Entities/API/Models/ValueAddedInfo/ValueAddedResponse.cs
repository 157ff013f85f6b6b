/*
 * Output copy of a value-added services row.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ValueAddedInfo
{
    public class ValueAddedResponse
    {
        public int Id { get; set; }
        public ValueAddedType ServiceType { get; set; }
        public string InformationEn { get; set; }
        public string InformationAr { get; set; }

        /// <summary>
        /// Tolerates a null entity: Id becomes 0, ServiceType the enum's zero value and both texts
        /// null.
        /// </summary>
        public ValueAddedResponse(ValueAddedServices entity)
        {
            Id = entity?.Id ?? 0;
            ServiceType = entity?.ServiceType ?? default;
            InformationEn = entity?.InformationEn;
            InformationAr = entity?.InformationAr;
        }
    }
}
