/*
 * Merges a product with its optional description into one display entry, taking the send range
 * from the product's minimum and maximum and the currencies and receive value from its minimum.
 */
using TorroRex.Entities.Database.Models.Ding;

namespace TorroRex.Entities.API.Models.DingModels
{
    public class DingProductDto
    {
        public string SkuCode { get; set; }
        public string ProviderCode { get; set; }
        public string DisplayText { get; set; }
        public string Description { get; set; }
        public string Benefits { get; set; }
        public decimal MinimumSendValue { get; set; }
        public decimal MaximumSendValue { get; set; }
        public string SendCurrencyIso { get; set; }
        public decimal ReceiveValue { get; set; }
        public string ReceiveCurrencyIso { get; set; }

        public DingProductDto()
        {
        }

        public DingProductDto(DingProduct product, DingProductDescription description)
        {
            SkuCode = product.SkuCode;
            ProviderCode = product.ProviderCode;
            // Prefers the description's text; with no description, or a null text, the product's
            // default display text is used.
            DisplayText = description?.DisplayText ?? product.DefaultDisplayText;
            Description = description?.DescriptionMarkdown;
            Benefits = product.Benefits;
            // A missing minimum or maximum gives 0; since ReceiveValue and both currency codes
            // come from the minimum only, a product without one gets 0 and null currencies.
            MinimumSendValue = product.Minimum?.SendValue ?? 0;
            MaximumSendValue = product.Maximum?.SendValue ?? 0;
            SendCurrencyIso = product.Minimum?.SendCurrencyIso;
            ReceiveValue = product.Minimum?.ReceiveValue ?? 0;
            ReceiveCurrencyIso = product.Minimum?.ReceiveCurrencyIso;
        }
    }
}
