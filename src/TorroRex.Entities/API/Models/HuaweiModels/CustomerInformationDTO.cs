/*
 * Turns a customer query response into a flat shape, parsing the status and nationality text into
 * integers and taking the certificate and name objects as they are.
 */
using TorroRex.Entities.Database.Models.CustomerServices;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class CustomerInformationDTO
    {
        public string Email { get; set; }
        public int Nationality { get; set; }
        public long CustId { get; set; }
        public int Status { get; set; }
        public CustInfoCertificate Certificate { get; set; }
        public CustInfoName Name { get; set; }

        public CustomerInformationDTO()
        {
        }

        /// <summary>
        /// Every access is null-conditional, so a null response or a null Customer gives CustId 0,
        /// Status 0, Nationality 0 and null Certificate and Name instead of throwing.
        /// </summary>
        public CustomerInformationDTO(QueryCustInfoRspMsg response)
        {
            CustId = response?.Customer?.CustId ?? 0;
            // TryParse falls back to 0 for null, empty or non-numeric text, so "7" gives 7 while
            // "A" gives 0, which makes 0 stand for both zero and unreadable.
            Status = int.TryParse(response?.Customer?.Status, out var status) ? status : 0;
            Nationality = int.TryParse(response?.Customer?.Nationality, out var nationality) ? nationality : 0;
            Certificate = response?.Customer?.Certificate;
            Name = response?.Customer?.Name;
        }
    }
}
