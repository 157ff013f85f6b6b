/*
 * One product offer: id, name, description, sending price and currency, destination amount and
 * currency, and its operator; InternationalBenefit mirrors these fields.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.DToneModels
{
    public class Products
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal SenderPrice { get; set; }
        public string SenderCurrency { get; set; }
        public decimal DestinationAmount { get; set; }
        public string DestinationCurrency { get; set; }
        public long OperatorId { get; set; }
        public string OperatorName { get; set; }
    }
}
