namespace TorroRex.Entities.API.Models.CommitmentModels
{
    public class CommitmentGridView
    {
        public int Id { get; set; }
        public int CommitmentPeriod { get; set; }
    }
}
