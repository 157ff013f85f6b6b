/*
 * Wraps a single PromissoryNoteStatus so it can be returned as an object with a Status property.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PromissoryNoteModels
{
    public class PromissoryNoteStatusDTO
    {
        public PromissoryNoteStatus Status { get; set; }

        public PromissoryNoteStatusDTO(PromissoryNoteStatus status)
        {
            Status = status;
        }
    }
}
