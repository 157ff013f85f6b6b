namespace TorroRex.Entities.Database.Models.XMLResponses.ArServices
{
    public class AdjustmentResultMsg
    {
    }
}
