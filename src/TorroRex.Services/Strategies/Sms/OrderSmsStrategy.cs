/*
 * Builds the order reminder SMS in English or, for any other language, Arabic. The text holds the
 * first name, the number being collected and the refund delay in days, and it is sent through the
 * SMS service to the request's phone number after ToSaudiNationalNumber converts it.
 */
using System;
using System.Threading.Tasks;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.SmsModels;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Base.Contracts;

namespace TorroRex.Services.Strategies.Sms
{
    public class OrderSmsStrategy : IOrderSmsStrategy
    {
        private readonly ISmsService _smsService;

        public OrderSmsStrategy(IServiceProvider serviceProvider)
        {
            // The SMS service is resolved once, when the strategy is built, and reused for every
            // reminder.
            _smsService = serviceProvider.GetSmsService();
        }

        public async Task SendOrderReminder(SendSmsOrderReminderRequest request, ServiceLanguage language)
        {
            // The request values are inserted as they are; the message is neither encoded nor
            // shortened here.
            var message = language == ServiceLanguage.English
                ? $"Hello {request.FirstName}, hurry up! Collect your Red Bull MOBILE number ({request.Msisdn}). If it is not collected within {request.RefundMoneyAfterReminderDelay} days, your order will be cancelled and your money refunded."
                : $"مرحبًا {request.FirstName}، قم باستلام رقم ريد بُل موبايل الخاص بك ({request.Msisdn}) بأسرع وقت. إذا لم يتم استلامه خلال {request.RefundMoneyAfterReminderDelay} أيام، سيتم إلغاء طلبك واسترداد المبلغ.";
            await _smsService.Send(request.PhoneNumber.ToSaudiNationalNumber(), message);
        }
    }
}
