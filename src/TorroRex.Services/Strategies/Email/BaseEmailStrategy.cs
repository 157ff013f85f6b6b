/*
 * Subclasses supply Subject and GetContent for their data type, and the Send overloads pass both
 * to the e-mail service, which is looked up again from the provider each time it is used.
 * GetBaseContent wraps one of the TEMPLATE_A to TEMPLATE_D fragments in a full HTML page carrying
 * the language, the text direction and the encoded subject. It leaves {contentText} and the
 * fragment's other placeholders for the subclass to replace. The single-recipient Send finds its
 * address by reading a property named Client from the data object through reflection.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Configuration;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Strategies.Email
{
    // What every e-mail strategy shares: the settings and the e-mail service, taken when a mail goes out.
    public abstract class BaseEmailStrategy<T> : IEmailSendingStrategy<T>
    {
        /// <summary>
        /// The provider is kept so that the e-mail service is resolved at send time rather than
        /// held from construction.
        /// </summary>
        protected readonly IServiceProvider _services;
        protected readonly ConfigurationSettings _config;

        protected BaseEmailStrategy(IServiceProvider serviceProvider)
        {
            _services = serviceProvider;
            // GetService returns null when ConfigurationSettings is not registered. Only _baseUri
            // reads _config, so that case would only surface there.
            _config = serviceProvider.GetService<ConfigurationSettings>();
        }

        /// <summary>
        /// This is resolved through the provider on every access and nothing caches it, so two
        /// reads in one send may go through two lookups.
        /// </summary>
        protected IEmailService _emailService => _services.GetEmailService();

        public abstract string GetContent(ServiceLanguage language, T emailData);

        public abstract string Subject(ServiceLanguage language, T emailData);

        // Sends to the client the e-mail data names: its communication address when it has one, else its e-mail.
        public virtual async Task Send(ServiceLanguage language, T emailData)
        {
            // Reflection on the runtime type looks for a public instance property named Client. If
            // the data is null, has no such property, or holds something that is not a Client,
            // then client is null and email is null too.
            var client = emailData?.GetType().GetProperty("Client")?.GetValue(emailData) as Client;
            var email = !string.IsNullOrWhiteSpace(client?.CommunicationEmail) ? client.CommunicationEmail : client?.Email;
            await _emailService.SendHtmlViaSmtp(email, Subject(language, emailData), GetContent(language, emailData));
        }

        // The page around a mail's text: {contentText} and the template's own fields are filled by the strategy.
        protected string GetBaseContent(ServiceLanguage language, T emailData, string template)
        {
            // Every language other than English gets the Arabic attributes, lang "ar" and dir
            // "rtl".
            var english = language == ServiceLanguage.English;
            // {body} is replaced last, so the fragment's own placeholders survive for the caller.
            // Subject runs here for the title and again in Send for the mail subject, so a
            // strategy using this method calls Subject twice per mail.
            return TEMPLATE_PAGE
                .Replace("{lang}", english ? "en" : "ar")
                .Replace("{dir}", english ? "ltr" : "rtl")
                .Replace("{subject}", WebUtility.HtmlEncode(Subject(language, emailData)))
                .Replace("{body}", template);
        }

        private const string TEMPLATE_PAGE = "<!DOCTYPE html><html lang=\"{lang}\" dir=\"{dir}\"><head><meta charset=\"utf-8\"><title>{subject}</title></head><body><table width=\"600\" align=\"center\">{body}</table></body></html>";

        /// <summary>
        /// The pre-line style turns the \n breaks that strategies put in {contentText} into visible
        /// line breaks.
        /// </summary>
        protected const string TEMPLATE_A = "<tr><td><p style=\"white-space: pre-line\">{contentText}</p></td></tr>";

        protected const string TEMPLATE_B = "<tr><td><img src=\"{discountImg}\" width=\"600\"></td></tr><tr><td><h2>{benefitTitle}</h2><p>{benefitDescription}</p><p style=\"white-space: pre-line\">{contentText}</p></td></tr>";

        /// <summary>
        /// {orderSummary} sits between rows of the outer table, so whatever replaces it must be
        /// whole &lt;tr&gt; rows.
        /// </summary>
        protected const string TEMPLATE_C = "<tr><td><p>{contentText}</p></td></tr><tr><td><p>{addressText}<br>{districtText}<br>{cityText}<br>{postCodeText}</p></td></tr>{orderSummary}<tr><td><table width=\"100%\"><tr><td><b>{totalTitle}</b></td><td align=\"right\"><b>{totalValue}</b></td></tr></table></td></tr>";

        protected const string TEMPLATE_D = "<tr><td><p style=\"white-space: pre-line\">{contentText}</p></td></tr><tr><td><h3>{orderSummaryTitle}</h3><table width=\"100%\"><tr><td>{subtotalTitle}</td><td align=\"right\">{subtotalValue}</td></tr><tr><td>{vatTitle}</td><td align=\"right\">{vatValue}</td></tr><tr><td><b>{totalTitle}</b></td><td align=\"right\"><b>{totalValue}</b></td></tr></table></td></tr>";

        /// <summary>
        /// A new Uri is built from the configured backend URL on each access. A value that is not
        /// an absolute URI throws UriFormatException here.
        /// </summary>
        protected Uri _baseUri => new Uri(_config.General.BackendUrl);

        /// <summary>
        /// This sends one mail to the given addresses and ignores any Client on the data.
        /// </summary>
        public virtual async Task Send(ServiceLanguage language, T emailData, string[] emails)
        {
            await _emailService.SendHtmlViaSmtp(emails, Subject(language, emailData), GetContent(language, emailData));
        }
    }
}
