/*
 * Returns an activation start's status, message, transaction id and random value.
 */
namespace TorroRex.Entities.API.Models.SematiModels
{
    public class InitiateActivationResponse
    {
        public string Status { get; set; }
        public string Message { get; set; }
        public string TransId { get; set; }
        public string Random { get; set; }
    }
}
