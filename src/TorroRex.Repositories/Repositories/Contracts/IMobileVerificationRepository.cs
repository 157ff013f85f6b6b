/*
 * Adds one lookup that returns a MobileVerification matched on both a phone number and a national
 * id.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IMobileVerificationRepository : IBaseRepository<MobileVerification>
    {
        Task<MobileVerification> GetNumberVerification(string phoneNumber, string nationalId);
    }
}
