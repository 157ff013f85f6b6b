/*
 * Guest contact form data with a validity check.
 */
using TorroRex.Common.Extensions;

namespace TorroRex.Entities.API.Models.ContactUsModels.Requests
{
    public class CreateContactUsRequest
    {
        public string GuestName { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Subject { get; set; }
        public string Query { get; set; }

        /// <summary>
        /// Requires non-blank name, subject and query and an email passing IsValidEmail;
        /// PhoneNumber is not checked.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(GuestName) && EmailAddress.IsValidEmail()
                && !string.IsNullOrWhiteSpace(Subject) && !string.IsNullOrWhiteSpace(Query);
        }
    }
}
