namespace TorroRex.Entities.API.Models.UserModels
{
    public class RegisterModel
    {
        public string Password { get; set; }
    }
}
