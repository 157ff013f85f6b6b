using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IBenefitRepository : IBaseRepository<Benefit>
    {
        Task<IEnumerable<BenefitPushNotificationView>> GetBenefitNotificationView(int benefitId);
        Task<Benefit> GetByGame(int gameId);
    }
}
