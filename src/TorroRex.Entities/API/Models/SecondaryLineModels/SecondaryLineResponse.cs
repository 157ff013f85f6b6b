/*
 * Shapes a stored secondary line for API output, taking its number from the entity's
 * SecondaryMSISDN.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.SecondaryLineModels
{
    public class SecondaryLineResponse
    {
        public int Id { get; set; }
        public string MSISDN { get; set; }
        public string NickName { get; set; }
        public bool IsDefault { get; set; }
        public bool IsPrimary { get; set; }

        public SecondaryLineResponse()
        {
        }

        public SecondaryLineResponse(SecondaryLine line)
        {
            Id = line.Id;
            MSISDN = line.SecondaryMSISDN;
            NickName = line.NickName;
            // IsPrimary is not set here, so it stays false unless the caller sets it afterwards.
            IsDefault = line.IsDefault;
        }
    }
}
