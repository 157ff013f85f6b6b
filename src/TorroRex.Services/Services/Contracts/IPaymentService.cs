/*
 * Marks one payment, chosen by id, as deleted.
 */
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPaymentService
    {
        Task MarkPaymentAsDeleted(int paymentId);
    }
}
