namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class PrimaryLineSummary
    {
    }
}
