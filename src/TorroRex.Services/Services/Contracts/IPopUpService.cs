/*
 * Fetches one pop-up by its string key.
 */
using TorroRex.Entities.API.Models.PopUpModels;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPopUpService
    {
        Task<PopUpDTO> GetByKey(string key);
    }
}
