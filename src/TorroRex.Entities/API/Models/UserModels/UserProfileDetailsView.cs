/*
 * Copies a user's id, email, names and status into a profile view, leaving out the phone number
 * and claims.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.UserModels
{
    public class UserProfileDetailsView
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public ActiveStatus Status { get; set; }

        /// <summary>
        /// This is the only constructor. A null user throws NullReferenceException.
        /// </summary>
        public UserProfileDetailsView(User user)
        {
            Id = user.Id;
            Email = user.Email;
            FirstName = user.FirstName;
            LastName = user.LastName;
            Status = user.Status;
        }
    }
}
