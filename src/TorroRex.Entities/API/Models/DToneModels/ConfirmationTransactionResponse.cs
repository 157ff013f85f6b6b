/*
 * Confirmation reply whose property names follow the external service's snake_case form.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class ConfirmationTransactionResponse
    {
        public long id { get; set; }
        public string external_id { get; set; }
        public DToneStatus status { get; set; }
    }
}
