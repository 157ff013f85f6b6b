namespace TorroRex.Entities.API.Models.UserModels
{
    public class EditClaimModel
    {
        public int UserId { get; set; }
        public string Claims { get; set; }
    }
}
