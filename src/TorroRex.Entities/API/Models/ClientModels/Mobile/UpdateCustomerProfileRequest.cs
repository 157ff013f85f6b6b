/*
 * Profile fields a mobile client may edit.
 */
namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class UpdateCustomerProfileRequest
    {
        public string CommunicationEmail { get; set; }
        public string PhoneNumber { get; set; }
        public string NationalityId { get; set; }

        /// <summary>
        /// Trims surrounding whitespace in place; null fields stay null, and whitespace-only values
        /// become empty strings.
        /// </summary>
        public void CleanUpInputs()
        {
            CommunicationEmail = CommunicationEmail?.Trim();
            PhoneNumber = PhoneNumber?.Trim();
            NationalityId = NationalityId?.Trim();
        }
    }
}
