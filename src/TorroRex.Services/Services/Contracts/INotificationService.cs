/*
 * Pushes a notification about a newly created benefit; userId may be null.
 */
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface INotificationService
    {
        Task PushNewlyCreatedBenefitNotification(int benefitId, int? userId);
    }
}
