using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Configuration;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Strategies.Email
{
    // What every e-mail strategy shares: the settings and the e-mail service, taken when a mail goes out.
    public abstract class BaseEmailStrategy<T> : IEmailSendingStrategy<T>
    {
        protected readonly IServiceProvider _services;
        protected readonly ConfigurationSettings _config;

        protected BaseEmailStrategy(IServiceProvider serviceProvider)
        {
            _services = serviceProvider;
            _config = serviceProvider.GetService<ConfigurationSettings>();
        }

        protected IEmailService _emailService => _services.GetEmailService();

        protected Uri _baseUri => new Uri(_config.General.BackendUrl);

        protected const string TEMPLATE_B = @"<html dir=""{direction}""><body>
<img src=""{discountImg}"" alt="""" />
<h1>{benefitTitle}</h1>
<p>{benefitDescription}</p>
<p>{contentText}</p>
</body></html>";

        protected string GetBaseContent(ServiceLanguage language, T emailData, string template)
        {
            return template.Replace("{direction}", language == ServiceLanguage.English ? "ltr" : "rtl");
        }

        public abstract string GetContent(ServiceLanguage language, T emailData);

        public abstract string Subject(ServiceLanguage language, T emailData);

        public abstract Task Send(ServiceLanguage language, T emailData);

        public virtual async Task Send(ServiceLanguage language, T emailData, string[] emails)
        {
            await _emailService.SendHtmlViaSmtp(emails, Subject(language, emailData), GetContent(language, emailData));
        }
    }
}
