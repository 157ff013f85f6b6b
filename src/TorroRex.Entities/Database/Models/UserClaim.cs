/*
 * Stores one claim of a user: its type, a string value and a deleted flag, built empty or from the
 * user id, type and value.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class UserClaim
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public AdminClaimType ClaimType { get; set; }
        public string Value { get; set; }
        public bool IsDeleted { get; set; }

        public UserClaim()
        {
        }

        public UserClaim(int userId, AdminClaimType claimType, string value)
        {
            UserId = userId;
            ClaimType = claimType;
            Value = value;
        }

        /// <summary>
        /// An active claim stores bool.TrueString, the text "True", as its value, and IsDeleted
        /// stays false.
        /// </summary>
        public static UserClaim NewActiveClaim(int userId, AdminClaimType claimType)
        {
            return new UserClaim(userId, claimType, bool.TrueString);
        }
    }
}
