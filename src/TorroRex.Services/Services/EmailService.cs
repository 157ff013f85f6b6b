/*
 * Sends mail over SMTP to one address, an array or a list of addresses, with optional CC and
 * attachments. Every public overload sets the HTML or plain-text flag and forwards to one of three
 * SendMailViaSmtpBase variants. The single-attachment overloads first wrap the attachment in a
 * list. Each variant rejects missing recipients with a KSAException and opens a fresh SmtpClient
 * from the email configuration. It then builds the message through the matching BaseMessage
 * overload, adds any attachments and awaits the send.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class EmailService : BaseService, IEmailService
    {
        public EmailService(IServiceProvider services) : base(services)
        {
        }

        public async Task SendRawViaSmtp(string email, string subject, string content, IEnumerable<Attachment> attachments = null)
        {
            await SendMailViaSmtpBase(email, subject, content, false, attachments);
        }

        public async Task SendHtmlViaSmtp(string email, string subject, string content, IEnumerable<Attachment> attachments = null)
        {
            await SendMailViaSmtpBase(email, subject, content, true, attachments);
        }
        public async Task SendHtmlViaSmtp(string[] emails, string subject, string content, IEnumerable<Attachment> attachments = null)
        {
            await SendMailViaSmtpBase(emails, subject, content, true, attachments);
        }
        public async Task SendHtmlViaSmtp(List<string> emails, string subject, string content, IEnumerable<Attachment> attachments = null, List<string> cc = null)
        {
            await SendMailViaSmtpBase(emails, subject, content, true, attachments, cc);
        }

        /// <summary>
        /// Wraps a single attachment in a one-item list, or passes null when there is none, so the
        /// shared sender can skip the attachment step.
        /// </summary>
        public async Task SendRawViaSmtp(string email, string subject, string content, Attachment attachment = null)
        {
            List<Attachment> attachmentBuild = null;

            if (attachment != null)
            {
                attachmentBuild = new List<Attachment>();
                attachmentBuild.Add(attachment);
            }

            await SendMailViaSmtpBase(email, subject, content, false, attachmentBuild);
        }

        /// <summary>
        /// Uses the same wrapping as the plain-text single-attachment overload, but marks the body
        /// as HTML.
        /// </summary>
        public async Task SendHtmlViaSmtp(string email, string subject, string content, Attachment attachment = null)
        {
            List<Attachment> attachmentBuild = null;

            if (attachment != null)
            {
                attachmentBuild = new List<Attachment>();
                attachmentBuild.Add(attachment);
            }

            await SendMailViaSmtpBase(email, subject, content, true, attachmentBuild);
        }

        /// <summary>
        /// The sender address and display name always come from configuration; only the recipients
        /// differ between the BaseMessage overloads.
        /// </summary>
        private MailMessage BaseMessage(MailAddress to, string subject, string content, bool isContentHtml = true)
        {
            return new MailMessage(
                    new MailAddress(_config.Email.SenderAddress, _config.Email.DisplayUsername), to)
            {
                Subject = subject,
                IsBodyHtml = isContentHtml,
                Body = content
            };
        }

        /// <summary>
        /// Each list entry is parsed and added separately, so a malformed address throws
        /// FormatException before anything is sent. CC addresses are added only when that list is
        /// non-empty.
        /// </summary>
        private MailMessage BaseMessage(List<string> to, string subject, string content, bool isContentHtml = true, List<string> cc = null)
        {
            var mailMsg = new MailMessage();
            mailMsg.From = new MailAddress(_config.Email.SenderAddress, _config.Email.DisplayUsername);
            mailMsg.Subject = subject;
            mailMsg.Body = content;
            mailMsg.IsBodyHtml = isContentHtml;
            to.ForEach(e => mailMsg.To.Add(e));
            if (cc != null && cc.Any())
            {
                cc.ForEach(e => mailMsg.CC.Add(e));
            }

            return mailMsg;
        }

        private MailMessage BaseMessage(string[] to, string subject, string content, bool isContentHtml = true)
        {
            MailMessage mail = new MailMessage
            {
                From = new MailAddress(_config.Email.SenderAddress, _config.Email.DisplayUsername),
                Subject = subject,
                IsBodyHtml = isContentHtml,
                Body = content,
            };

            // The array is joined with commas because MailAddressCollection.Add accepts a
            // comma-separated list. Two entries become "first,second", which is parsed back into
            // two To recipients.
            string emails = string.Join(",", to);

            mail.To.Add(emails);

            return mail;
        }

        /// <summary>
        /// Only null is rejected here; an empty string reaches the MailAddress constructor, which
        /// throws ArgumentException.
        /// </summary>
        private async Task SendMailViaSmtpBase(string email, string subject, string content, bool isContentHtml, IEnumerable<Attachment> attachments = null)
        {
            if (email == null)
            {
                throw new KSAException(KSAExceptionCode.Email470001);
            }

            // A new client is built for each message from the configured host, port, username and
            // password, with SSL switched on. It is disposed once the send completes.
            using (var client = new SmtpClient(_config.Email.SmtpHost, _config.Email.SmtpPort))
            {
                client.Credentials = new NetworkCredential(_config.Email.SmtpUsername, _config.Email.SmtpPassword);
                client.EnableSsl = true;

                var mailMessage = BaseMessage(new MailAddress(email), subject, content, isContentHtml);

                // A null or empty attachment sequence leaves the message without attachments.
                if (attachments != null && attachments.Any())
                {
                    foreach (var attachment in attachments)
                    {
                        mailMessage.Attachments.Add(attachment);
                    }
                }

                await client.SendMailAsync(mailMessage);
            }
        }

        /// <summary>
        /// Rejects a null or empty list with the same KSAException code as the single-address
        /// sender, and forwards the cc list to BaseMessage.
        /// </summary>
        private async Task SendMailViaSmtpBase(List<string> emails, string subject, string content, bool isContentHtml, IEnumerable<Attachment> attachments = null, List<string> cc = null)
        {

            if (emails == null || !emails.Any())
            {
                throw new KSAException(KSAExceptionCode.Email470001);
            }

            using (var client = new SmtpClient(_config.Email.SmtpHost, _config.Email.SmtpPort))
            {
                client.Credentials = new NetworkCredential(_config.Email.SmtpUsername, _config.Email.SmtpPassword);
                client.EnableSsl = true;

                var mailMessage = BaseMessage(emails, subject, content, isContentHtml, cc);

                if (attachments != null && attachments.Any())
                {
                    foreach (var attachment in attachments)
                    {
                        mailMessage.Attachments.Add(attachment);
                    }
                }

                await client.SendMailAsync(mailMessage);
            }
        }

        /// <summary>
        /// Has the same checks and client setup as the list variant, except that there is no CC and
        /// the recipients are joined into one string.
        /// </summary>
        private async Task SendMailViaSmtpBase(string[] emails, string subject, string content, bool isContentHtml, IEnumerable<Attachment> attachments = null)
        {

            if (emails == null || !emails.Any())
            {
                throw new KSAException(KSAExceptionCode.Email470001);
            }

            using (var client = new SmtpClient(_config.Email.SmtpHost, _config.Email.SmtpPort))
            {
                client.Credentials = new NetworkCredential(_config.Email.SmtpUsername, _config.Email.SmtpPassword);
                client.EnableSsl = true;

                var mailMessage = BaseMessage(emails, subject, content, isContentHtml);

                if (attachments != null && attachments.Any())
                {
                    foreach (var attachment in attachments)
                    {
                        mailMessage.Attachments.Add(attachment);
                    }
                }

                await client.SendMailAsync(mailMessage);
            }
        }
    }
}
