namespace TorroRex.Entities.API.Models.PromissoryNoteModels
{
    public class PromissoryNoteDTO
    {
    }
}
