using TorroRex.Entities.API.Models.BenefitModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IBenefitRepository : IBaseRepository<Benefit>
    {
        Task<IEnumerable<Benefit>> GetAllActive();

        Task<IEnumerable<BenefitPushNotificationView>> GetBenefitNotificationView(int benefitId);

        Task<Benefit> GetByGame(int gameId);
    }
}
