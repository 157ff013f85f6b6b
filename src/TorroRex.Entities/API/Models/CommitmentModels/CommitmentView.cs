namespace TorroRex.Entities.API.Models.CommitmentModels
{
    public class CommitmentView
    {
    }
}
