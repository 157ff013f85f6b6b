using TorroRex.Entities.API.Models;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    /// <summary>
    /// Declares one awaited check that returns a SimCardStatus for given SIM card info.
    /// </summary>
    public interface ISimCardService
    {
        Task<SimCardStatus> IsExistSimCardInfo(SimCardInfoModel simCard); 
    }
}
