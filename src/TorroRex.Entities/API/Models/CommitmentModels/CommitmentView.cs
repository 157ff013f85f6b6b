namespace TorroRex.Entities.API.Models.CommitmentModels
{
    public class CommitmentView
    {
        public string CommitmentId { get; set; }
        public int CommitmentPeriod { get; set; }
    }
}
