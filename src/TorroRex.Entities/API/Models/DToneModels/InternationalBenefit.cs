/*
 * Exposes a Products entry as a benefit for the app, copying all nine fields one to one; the empty
 * constructor leaves them at defaults.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class InternationalBenefit
    {
        public InternationalBenefit()
        {
        }

        /// <summary>
        /// Prices, amounts and currency codes are copied unchanged, with no conversion or rounding;
        /// a null product throws.
        /// </summary>
        public InternationalBenefit(Products product)
        {
            Id = product.Id;
            Name = product.Name;
            Description = product.Description;
            SenderPrice = product.SenderPrice;
            SenderCurrency = product.SenderCurrency;
            DestinationAmount = product.DestinationAmount;
            DestinationCurrency = product.DestinationCurrency;
            OperatorId = product.OperatorId;
            OperatorName = product.OperatorName;
        }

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
