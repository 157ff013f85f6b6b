/*
 * Adds two OTPCode lookups that each return one record: one by phone number and one by email.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IOTPCodeRepository : IBaseRepository<OTPCode>
    {
        Task<OTPCode> GetByPhoneNumber(string phoneNumber);
        Task<OTPCode> GetByEmail(string email);
    }
}
