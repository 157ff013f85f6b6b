/*
 * Wraps a stored Commitment; the constructor keeps the object reference instead of copying its
 * fields.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.CommitmentModels
{
    public class CommitmentDTO
    {
        public Commitment Commitment { get; set; }

        public CommitmentDTO(Commitment commitment)
        {
            Commitment = commitment;
        }
    }
}
