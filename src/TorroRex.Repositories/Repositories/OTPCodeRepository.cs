/*
 * Finds the newest one-time code sent to a phone number or to an email address, treating the
 * highest Id as the newest.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class OTPCodeRepository : BaseRepository<OTPCode>, IOTPCodeRepository
    {
        public OTPCodeRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // The latest code sent to the number.
        public Task<OTPCode> GetByPhoneNumber(string phoneNumber)
        {
            return _dataStore.QueryFirstOrDefault<OTPCode>("SELECT * FROM `OTPCode` WHERE `PhoneNumber` = @phoneNumber ORDER BY `Id` DESC LIMIT 1", new { phoneNumber });
        }

        public Task<OTPCode> GetByEmail(string email)
        {
            // Matches on the Email column alone and takes the newest row first, like the phone
            // lookup.
            return _dataStore.QueryFirstOrDefault<OTPCode>("SELECT * FROM `OTPCode` WHERE `Email` = @email ORDER BY `Id` DESC LIMIT 1", new { email });
        }
    }
}
