/*
 * Mails a weekly report of picked and unpicked numbers as an attachment. GetContent and Subject
 * return fixed English text whatever language is passed. Send reads the report into memory once,
 * works out the recipients and sends one email per address in parallel, each with its own
 * attachment.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;

namespace TorroRex.Services.Strategies.Email
{
    public class SimOrderReportEmailStrategy : BaseEmailStrategy<SimOrderReportEmailData>
    {
        public SimOrderReportEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        
        public override string GetContent(ServiceLanguage language, SimOrderReportEmailData emailData)
        {
            var content = GetBaseContent(language, emailData, TEMPLATE_A);
            var text = "Please find attached the weekly report for pick, unpick numbers.";

            return content.Replace("{contentText}", text);
        }

        public override string Subject(ServiceLanguage language, SimOrderReportEmailData emailData)
        {
            return "Weekly pick, unpick numbers";
        }

        public override async Task Send(ServiceLanguage language, SimOrderReportEmailData emailData)
        {
            if (emailData is null)
            {
                throw new KSAException(KSAExceptionCode.General.UnblockNIDEmailIsNull);
            }

            // Each address gets its own copy of the report: one attachment sent in parallel shares its stream and headers.
            var copy = new MemoryStream();
            // CopyToAsync reads from the report stream's current position, so the stream must be
            // at its start for the whole report to be copied.
            await emailData.Report.CopyToAsync(copy);
            byte[] report = copy.ToArray();

            // CommunicationEmail wins when it is not blank, otherwise Email is used; the value is
            // split on commas and empty parts are dropped, so "a,,b" gives the two recipients a
            // and b.
            List<string> to = (!string.IsNullOrWhiteSpace(emailData.Client.CommunicationEmail) ? emailData.Client.CommunicationEmail : emailData.Client.Email)
                    .Split(",").ToList().Where(email => !string.IsNullOrEmpty(email)).ToList();

            List<Task> tasks = new List<Task>();
            foreach (var email in to)
            {
                tasks.Add(_emailService.SendHtmlViaSmtp(email, Subject(language, emailData), GetContent(language, emailData), new Attachment(new MemoryStream(report), emailData.ReportName)));
            }

            // WhenAll waits for every send; if any send fails, the returned task faults once all
            // have finished.
            await Task.WhenAll(tasks.ToArray<Task>());
        }
    }
}
