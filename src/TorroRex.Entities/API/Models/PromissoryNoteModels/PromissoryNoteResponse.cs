/*
 * Holds a note id and status under lowercase snake_case names, plus an order id string.
 */
namespace TorroRex.Entities.API.Models.PromissoryNoteModels
{
    public class PromissoryNoteResponse
    {
        public string note_id { get; set; }
        public string status { get; set; }
        public string OtoOrderId { get; set; }
    }
}
