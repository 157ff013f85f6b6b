namespace TorroRex.Entities.Database.Models
{
    public class PromissoryNote
    {
        public int Id { get; set; }
        public string ClientMsisdn { get; set; }
        public TorroRex.Entities.Enums.PromissoryNoteStatus Status { get; set; }
    }
}
