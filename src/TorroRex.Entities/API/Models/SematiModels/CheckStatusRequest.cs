/*
 * Asks for the status of one transaction by its id.
 */
namespace TorroRex.Entities.API.Models.SematiModels
{
    public class CheckStatusRequest
    {
        public string TransactionId { get; set; }
    }
}
