/*
 * Identifies the credited party by mobile number, in snake_case.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class CreditPartyIdentifier
    {
        public string mobile_number { get; set; }
    }
}
