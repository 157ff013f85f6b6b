namespace TorroRex.Entities.API.Models.PromissoryNoteModels
{
    public class PromissoryNoteStatusRequest
    {
        public string ReferenceId { get; set; }
        public int IsTest { get; set; }
    }
}
