/*
 * Template data for the change-password email, holding just the client.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class ChangePasswordEmailData
    {
        public Client Client { get; set; }
    }
}
