/*
 * Declares grid, detail, add, update and delete operations for benefit game configurations, plus
 * paying for a game and reading player information for a client.
 */
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.GamingModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Services.Services.Contracts
{
    public interface IBenefitGameService
    {
        Task<GameConfiguration> GetGameConfiguration(int benefitId);

        Task<BaseListResponse<BenefitGameGridView>> GetGridView(BenefitGameParameters parameters);

        Task<BenefitGameDetailsView> GetDetails(int id);

        Task Update(BenefitGameDetailsView details, int userId);

        Task Delete(int id);

        /// <summary>
        /// Adding takes an AddGameConfigurationModel but returns the same details view used by
        /// GetDetails and Update.
        /// </summary>
        Task<BenefitGameDetailsView> Add(AddGameConfigurationModel details, int userId);

        Task<TotalsBase> GetGridTotals(BenefitGameParameters parameters);
        Task<PlayGameResponse> PayForGame(PlayGameRequest request, int gameId, int clientId);
        Task<PlayerInformationResponse> GetPlayerInformation(int clientId);
    }
}
