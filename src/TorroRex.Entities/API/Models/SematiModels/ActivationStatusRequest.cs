/*
 * Asks for the activation status of one order by its id.
 */
namespace TorroRex.Entities.API.Models.SematiModels
{
    public class ActivationStatusRequest
    {
        public int OrderId { get; set; }
    }
}
