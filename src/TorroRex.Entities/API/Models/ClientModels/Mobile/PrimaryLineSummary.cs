/*
 * Describes a primary line by its MSISDN, a byte type code and a nickname.
 */
namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class PrimaryLineSummary
    {
        public string PrimaryLineMsisdn { get; set; }
        public byte PrimaryLineType { get; set; }
        public string NickName { get; set; }
    }
}
