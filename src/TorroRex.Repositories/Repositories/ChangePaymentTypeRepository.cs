/*
 * Finds the latest payment-type change recorded for a phone number, or null when there is none.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ChangePaymentTypeRepository : BaseRepository<ChangePaymentTypeHistory>, IChangePaymentTypeRepository
    {
        public ChangePaymentTypeRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<ChangePaymentTypeHistory> GetLatestByPhoneNumber(string phoneNumber)
        {
            // The newest AddedDate wins. If two changes share a date, the higher Id decides.
            return _dataStore.QueryFirstOrDefault<ChangePaymentTypeHistory>("SELECT * FROM `ChangePaymentTypeHistory` WHERE `PhoneNumber` = @phoneNumber ORDER BY `AddedDate` DESC, `Id` DESC LIMIT 1", new { phoneNumber });
        }
    }
}
