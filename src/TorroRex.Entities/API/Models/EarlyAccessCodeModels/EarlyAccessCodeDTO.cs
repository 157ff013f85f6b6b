/*
 * Outgoing view of a stored early access code, copying all seven fields of the EarlyAccessCode
 * entity one to one.
 */
using System;
using TorroRex.Entities.Database;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.EarlyAccessCodeModels
{
    public class EarlyAccessCodeDTO
    {
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public string Passcode { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime RequestedDate { get; set; }
        public EarlyAccessCodeStatus Status { get; set; }
        public bool WasUsed { get; set; }

        /// <summary>
        /// Only constructor, so instances always come from an entity; passing null throws on the
        /// first field read.
        /// </summary>
        public EarlyAccessCodeDTO(EarlyAccessCode code)
        {
            Id = code.Id;
            PhoneNumber = code.PhoneNumber;
            Passcode = code.Passcode;
            ExpiryDate = code.ExpiryDate;
            RequestedDate = code.RequestedDate;
            Status = code.Status;
            WasUsed = code.WasUsed;
        }
    }
}
