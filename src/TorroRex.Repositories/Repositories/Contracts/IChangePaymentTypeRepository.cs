/*
 * Adds one lookup to the base repository that returns a single ChangePaymentTypeHistory for a
 * phone number.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IChangePaymentTypeRepository : IBaseRepository<ChangePaymentTypeHistory>
    {
        Task<ChangePaymentTypeHistory> GetLatestByPhoneNumber(string phoneNumber);
    }
}
