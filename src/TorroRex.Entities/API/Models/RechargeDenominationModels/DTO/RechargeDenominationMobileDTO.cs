/*
 * Gives mobile clients a recharge denomination with a single validity text chosen by language.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.RechargeDenominationModels.DTO
{
    public class RechargeDenominationMobileDTO
    {
        public int Id { get; set; }
        public decimal Denomination { get; set; }
        public string Validity { get; set; }

        public RechargeDenominationMobileDTO(RechargeDenomination rechargeDenomination, ServiceLanguage serviceLanguage)
        {
            Id = rechargeDenomination.Id;
            Denomination = rechargeDenomination.Denomination;
            // Only Arabic selects the Arabic text. Every other language value gets the English
            // text, and a null stored text passes through as null.
            Validity = serviceLanguage == ServiceLanguage.Arabic ? rechargeDenomination.ValidityAR : rechargeDenomination.ValidityEN;
        }
    }
}
