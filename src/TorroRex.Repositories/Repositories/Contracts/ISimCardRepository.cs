/*
 * Declares SIM card storage through IBaseRepository, plus a lookup built from a SimCardInfoModel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.API.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISimCardRepository : IBaseRepository<SimCard>
    {
        Task<SimCard> GetSimCardInfo(SimCardInfoModel simCard);
    }
}
