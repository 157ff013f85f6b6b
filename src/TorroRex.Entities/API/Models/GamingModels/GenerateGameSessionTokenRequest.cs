/*
 * Names, by Id, the benefit for which a game session token is asked.
 */
namespace TorroRex.Entities.API.Models.GamingModels
{
    public class GenerateGameSessionTokenRequest
    {
        public int BenefitId { get; set; }
    }
}
