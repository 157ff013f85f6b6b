/*
 * Carries only the payment label for a request to play a game.
 */
namespace TorroRex.Entities.API.Models.GamingModels
{
    public class PlayGameRequest
    {
        public string PaymentLabel { get; set; }
    }
}
