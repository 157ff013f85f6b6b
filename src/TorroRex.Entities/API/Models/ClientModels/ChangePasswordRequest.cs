/*
 * Request body naming, by id, the client whose password is to change.
 */
namespace TorroRex.Entities.API.Models.ClientModels
{
    public class ChangePasswordRequest
    {
        public int ClientId { get; set; }
    }
}
