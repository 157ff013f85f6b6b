/*
 * Contract for sending an order reminder SMS in a given service language; OrderSmsStrategy
 * implements it.
 */
using TorroRex.Entities.Enums;
using TorroRex.Entities.API.Models.SmsModels;
using System.Threading.Tasks;
namespace TorroRex.Services.Strategies.Base.Contracts
{
    public interface IOrderSmsStrategy
    {
        Task SendOrderReminder(SendSmsOrderReminderRequest request, ServiceLanguage language);
    }
}
