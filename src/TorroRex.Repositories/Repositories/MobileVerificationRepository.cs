/*
 * Finds verification records of a phone number tied to a national ID, using the base repository's
 * data access.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class MobileVerificationRepository : BaseRepository<MobileVerification>, IMobileVerificationRepository
    {
        public MobileVerificationRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // The latest verification of this number for this national ID.
        public Task<MobileVerification> GetNumberVerification(string phoneNumber, string nationalId)
        {
            // Both the number and the national ID must match, so a verification of the same number
            // under another ID is not returned.
            return _dataStore.QueryFirstOrDefault<MobileVerification>(
                "SELECT * FROM `MobileVerification` WHERE `PhoneNumber` = @phoneNumber AND `NationalId` = @nationalId ORDER BY `Id` DESC LIMIT 1",
                new { phoneNumber, nationalId });
        }
    }
}
