/*
 * Manages interests: adding and editing interest details while recording the acting user's id,
 * deleting by id, and saving a client's selected interests.
 */
using TorroRex.Entities.API.Models.InterestModels;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IInterestService
    {
        Task<InterestDetailsView> AddInterest(InterestDTO details, int addedBy);
        Task<InterestDetailsView> EditDetails(int id, InterestDTO details, int modifiedBy);
        Task Delete(int id);
        Task SaveSelected(ClientInterestsRequest request, int clientId);
    }
}
