/*
 * The mail wraps TEMPLATE_A in the shared page and goes to the client's preferred address with the
 * contract stream attached as a PDF.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Strategies.Email
{
    // The signed e-contract sent to the client once the SIM is activated, its PDF attached.
    public class EContractPdfEmailStrategy : BaseEmailStrategy<EContractPdfEmailData>
    {
        public EContractPdfEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, EContractPdfEmailData emailData)
        {
            var content = GetBaseContent(language, emailData, TEMPLATE_A);
            // Arabic is the tested case here, so any other language gets English. With a null
            // Client the name encodes to null and the greeting shows an empty name.
            var text = language == ServiceLanguage.Arabic
                ? $"مرحبًا {WebUtility.HtmlEncode(emailData.Client?.FirstNameAR)}،\nتم تفعيل شريحتك. تجد عقدك الإلكتروني مرفقًا بهذه الرسالة."
                : $"Hello {WebUtility.HtmlEncode(emailData.Client?.FirstName)},\nYour SIM is active. Your e-contract is attached to this e-mail.";
            return content.Replace("{contentText}", text);
        }

        public override string Subject(ServiceLanguage language, EContractPdfEmailData emailData)
        {
            return language == ServiceLanguage.Arabic ? "عقدك الإلكتروني" : "Your E-Contract";
        }

        public override async Task Send(ServiceLanguage language, EContractPdfEmailData emailData)
        {
            var client = emailData.Client;
            // Same choice as the base Send: the communication address unless it is blank,
            // otherwise Email.
            var email = !string.IsNullOrWhiteSpace(client?.CommunicationEmail) ? client.CommunicationEmail : client?.Email;
            // The using block disposes the PDF stream once the send has been awaited, so the
            // data's stream cannot be read again afterwards.
            using (var pdf = emailData.EContractPdf)
            {
                // The attachment's file name is the last segment of the stream's Name. For
                // example, a Name ending in contracts/c1.pdf gives c1.pdf.
                var attachment = new Attachment(pdf, Path.GetFileName(pdf.Name), "application/pdf");
                await _emailService.SendHtmlViaSmtp(email, Subject(language, emailData), GetContent(language, emailData), attachment);
            }
        }
    }
}
