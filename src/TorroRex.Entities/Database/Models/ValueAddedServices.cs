/*
 * Stores the information text for one value-added service type in English and Arabic, with who
 * added and last changed it and when.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class ValueAddedServices
    {
        public int Id { get; set; }
        public TorroRex.Entities.Enums.ValueAddedType ServiceType { get; set; }
        public string InformationEn { get; set; }
        public string InformationAr { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
