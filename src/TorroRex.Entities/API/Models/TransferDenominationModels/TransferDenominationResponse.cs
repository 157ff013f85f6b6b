/*
 * Combines the configured transfer fee with a list of denominations in one reply.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Common.Configuration;

namespace TorroRex.Entities.API.Models.TransferDenominationModels
{
    public class TransferDenominationResponse
    {
        public decimal TransferFees { get; set; }
        public List<TransferDenominationDTO> Denominations { get; set; }

        public TransferDenominationResponse(BalanceTransferSettings balanceTransfer, IEnumerable<TransferDenominationDTO> denominations)
        {
            // Null settings give a fee of 0 and a null sequence gives an empty list, so neither
            // property comes out null. ToList also enumerates a lazy sequence once, here.
            TransferFees = balanceTransfer?.TransferFees ?? 0;
            Denominations = denominations?.ToList() ?? new List<TransferDenominationDTO>();
        }
    }
}
