/*
 * One roaming price entry with the country, operator, service and price each kept as paired
 * English and Arabic text, nullable country and operator ids, and audit fields. The price is
 * stored as text, so it must be parsed before any arithmetic.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class RoamingTariff
    {
        public int Id { get; set; }
        public int? CountryId { get; set; }
        public int? OperatorId { get; set; }
        public string CountryEN { get; set; }
        public string CountryAR { get; set; }
        public string OperatorEN { get; set; }
        public string OperatorAR { get; set; }
        public string ServiceEN { get; set; }
        public string ServiceAR { get; set; }
        public string PriceEN { get; set; }
        public string PriceAR { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
