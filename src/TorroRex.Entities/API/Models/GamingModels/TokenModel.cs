namespace TorroRex.Entities.API.Models.GamingModels
{
    public class TokenModel
    {
        public int Id { get; set; }
    }
}
