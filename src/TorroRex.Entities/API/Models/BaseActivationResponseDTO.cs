/*
 * Reports whether an activation succeeded; null means no result was set.
 */
namespace TorroRex.Entities.API.Models
{
    public class BaseActivationResponseDTO
    {
        public bool? ActivationSuccessfull { get; set; }
    }
}
