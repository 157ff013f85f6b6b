/*
 * Copies a transfer denomination's id and decimal amount into an output object.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.TransferDenominationModels
{
    public class TransferDenominationDTO
    {
        public int Id { get; set; }
        public decimal Denomination { get; set; }

        /// <summary>
        /// This is the only constructor. A null argument throws NullReferenceException.
        /// </summary>
        public TransferDenominationDTO(TransferDenomination transferDenomination)
        {
            Id = transferDenomination.Id;
            Denomination = transferDenomination.Denomination;
        }
    }
}
