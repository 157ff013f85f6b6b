/*
 * Carries the client whose failed login attempt the email reports.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class FailedLoginAttemptEmailData
    {
        public Client Client { get; set; }
    }
}
