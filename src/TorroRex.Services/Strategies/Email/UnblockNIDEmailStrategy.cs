/*
 * Asks a support mailbox to unblock a client's national ID. Subject and body come straight from
 * the payload's Title and Direction. Send mails them in one message to the support addresses and
 * CC list from configuration, or only logs an error when the payload or national ID is missing.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace TorroRex.Services.Strategies.Email
{
    public class UnblockNIDEmailStrategy : BaseEmailStrategy<UnblockNIDEmailData>
    {
        private readonly ILogger<UnblockNIDEmailStrategy> _logger;

        public UnblockNIDEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            this._logger = serviceProvider.GetRequiredService<ILogger<UnblockNIDEmailStrategy>>();
        }

        public override string GetContent(ServiceLanguage language, UnblockNIDEmailData emailData)
        {
            return emailData.Direction;
        }

        public override string Subject(ServiceLanguage language, UnblockNIDEmailData emailData)
        {
            return emailData.Title;
        }

        public override async Task Send(ServiceLanguage language, UnblockNIDEmailData emailData)
        {
            // A missing payload or empty NationalId is logged and the method returns without
            // throwing, so callers get no error; the null-conditional access keeps the log line
            // from failing on a null payload or client.
            if (emailData is null || string.IsNullOrEmpty(emailData.NationalId))
            {
                _logger.LogError($"Couldn't send email to Huawei Support to unblock NID of client: {emailData?.Client?.Id}");
                return;
            }

            // Both lists come from comma-separated configuration strings with empty entries
            // dropped; all recipients share a single message.
            List<string> to = _config.HuaweiSupportEmail.SupportEmails.Split(",").ToList().Where(email => !string.IsNullOrEmpty(email)).ToList();
            List<string> cc = _config.HuaweiSupportEmail.CC.Split(",").ToList().Where(email => !string.IsNullOrEmpty(email)).ToList();

            await _emailService.SendHtmlViaSmtp(to, Subject(language, emailData), GetContent(language, emailData), cc: cc);
        }
    }
}
