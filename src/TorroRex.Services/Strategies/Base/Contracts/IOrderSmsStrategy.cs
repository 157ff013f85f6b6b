using System.Threading.Tasks;
using TorroRex.Entities.API.Models.SmsModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Strategies.Base.Contracts
{
    public interface IOrderSmsStrategy
    {
        Task SendOrderReminder(SendSmsOrderReminderRequest request, ServiceLanguage language);
    }
}
