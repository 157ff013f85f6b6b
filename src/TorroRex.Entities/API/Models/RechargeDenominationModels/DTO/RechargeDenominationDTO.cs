/*
 * Exposes a recharge denomination with its amount and its English and Arabic validity texts,
 * copied from the database entity.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.RechargeDenominationModels.DTO
{
    public class RechargeDenominationDTO
    {
        public int Id { get; set; }
        public decimal Denomination { get; set; }
        public string ValidityEN { get; set; }
        public string ValidityAR { get; set; }

        public RechargeDenominationDTO()
        {
        }

        /// <summary>
        /// Copies the fields one-to-one. A null entity throws NullReferenceException on the first
        /// field read.
        /// </summary>
        public RechargeDenominationDTO(RechargeDenomination rechargeDenomination)
        {
            Id = rechargeDenomination.Id;
            Denomination = rechargeDenomination.Denomination;
            ValidityEN = rechargeDenomination.ValidityEN;
            ValidityAR = rechargeDenomination.ValidityAR;
        }
    }
}
