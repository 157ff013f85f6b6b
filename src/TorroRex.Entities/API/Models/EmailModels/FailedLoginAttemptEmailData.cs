namespace TorroRex.Entities.API.Models.EmailModels
{
    public class FailedLoginAttemptEmailData
    {
        public string Client { get; set; }
    }
}
