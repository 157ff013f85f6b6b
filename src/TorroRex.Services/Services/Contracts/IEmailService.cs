/*
 * Sends email over SMTP with either an HTML or a raw body, through overloads that differ in how
 * recipients and attachments are passed.
 */
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IEmailService
    {
        Task SendHtmlViaSmtp(string email, string subject, string content, IEnumerable<Attachment> attachments = null);
        Task SendHtmlViaSmtp(string[] emails, string subject, string content, IEnumerable<Attachment> attachments = null);
        Task SendRawViaSmtp(string email, string subject, string content, IEnumerable<Attachment> attachments = null);
        /// <summary>
        /// A call with only three arguments binds to the overload whose attachments default to
        /// null, and a literal null as the fourth argument is ambiguous between these two
        /// overloads.
        /// </summary>
        Task SendHtmlViaSmtp(string email, string subject, string content, Attachment attachment);
        Task SendRawViaSmtp(string email, string subject, string content, Attachment attachment);
        Task SendHtmlViaSmtp(List<string> emails, string subject, string content, IEnumerable<Attachment> attachments = null, List<string> cc = null);

    }
}
