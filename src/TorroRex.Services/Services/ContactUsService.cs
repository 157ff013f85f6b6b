/*
 * Validates a contact form request, sanitises its query text, and emails a plain-text summary to
 * the configured contact address through the email service, using the request's subject.
 */
using System;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.ContactUsModels.Requests;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class ContactUsService : BaseService, IContactUsService
    {
        private readonly IEmailService _emailService;
        public ContactUsService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _emailService = serviceProvider.GetEmailService();
        }
        /// <summary>
        /// A null or invalid request throws DataIntegrity before anything is sent. The query is
        /// sanitised in place, so the caller's request object is changed.
        /// </summary>
        public async Task SubmitRequest(CreateContactUsRequest request)
        {
            if (request == null || !request.IsValid())
            {
                throw new KSAException(KSAExceptionCode.General.DataIntegrity);
            }
            request.Query = request.Query.SanitizeInput();
            var content = GetSubmitContactUsContent(request);
            await _emailService.SendRawViaSmtp(_config.General.ContactUsEmail, request.Subject, content);
        }
        /// <summary>
        /// Builds one "Label: value" line per field in the order name, email, phone, query, with
        /// the sanitised query placed last.
        /// </summary>
        private static string GetSubmitContactUsContent(CreateContactUsRequest request)
        {
            return "Name: " + request.GuestName + Environment.NewLine
                   + "Email: " + request.EmailAddress + Environment.NewLine
                   + "Phone Number: " + request.PhoneNumber + Environment.NewLine
                   + "Query: " + request.Query;
        }
    }
}
