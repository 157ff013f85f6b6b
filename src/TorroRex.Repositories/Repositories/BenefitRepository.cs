using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class BenefitRepository : BaseRepository<Benefit>, IBenefitRepository
    {
        public BenefitRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // One row per device of a client that keeps a notification token, with the benefit's names.
        public Task<IEnumerable<BenefitPushNotificationView>> GetBenefitNotificationView(int benefitId)
        {
            return _dataStore.Query<BenefitPushNotificationView>(
                "SELECT d.`ClientId`, d.`Token` AS `NotificationToken`, d.`Language`, b.`NameEN`, b.`NameAR`"
                + " FROM `Benefit` b JOIN `ClientDeviceDetails` d ON d.`IsDeleted` = 0"
                + " WHERE b.`Id` = @benefitId ORDER BY d.`Id`", new { benefitId });
        }

        public Task<Benefit> GetByGame(int gameId)
        {
            return _dataStore.QueryFirstOrDefault<Benefit>(
                "SELECT * FROM `Benefit` WHERE `GameConfigurationId` = @gameId AND `IsDeleted` = 0 ORDER BY `Id` DESC LIMIT 1", new { gameId });
        }

        // Benefits on offer now: active, not deleted, started and not yet ended.
        public Task<IEnumerable<Benefit>> GetAllActive()
        {
            return _dataStore.Query<Benefit>("SELECT * FROM `Benefit` WHERE `IsDeleted` = 0 AND `Status` = @active AND `StartDate` <= UTC_TIMESTAMP() AND (`EndDate` IS NULL OR `EndDate` > UTC_TIMESTAMP())",
                new { active = TorroRex.Entities.Enums.BenefitStatus.Active });
        }
    }
}
