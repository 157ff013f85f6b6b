/*
 * Describes an administrator with the permissions granted by their claims. FromUserAndClaims
 * builds it from a user and claim rows, and CleanDetails tidies an instance in place.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.UserModels
{
    public class AdministratorDetailView
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public ActiveStatus Status { get; set; }
        /// <summary>
        /// Starts as an empty list, so a freshly built instance has no null permissions.
        /// </summary>
        public IEnumerable<AdminClaimType> Permissions { get; set; } = new List<AdminClaimType>();

        /// <summary>
        /// Keeps only claims whose Value InterpretBool reads as true, and takes their ClaimType.
        /// ToList reads claims eagerly, and a null claims argument makes Where throw
        /// ArgumentNullException.
        /// </summary>
        public static AdministratorDetailView FromUserAndClaims(User user, IEnumerable<UserClaim> claims)
        {
            return new AdministratorDetailView
            {
                Id = user.Id,
                Email = user.Email,
                FirstName = user.FirstName,
                LastName = user.LastName,
                PhoneNumber = user.PhoneNumber,
                Status = user.Status,
                Permissions = claims.Where(c => c.Value.InterpretBool()).Select(c => c.ClaimType).ToList()
            };
        }

        /// <summary>
        /// Trims the four text fields, leaving nulls as null, and replaces Permissions with a
        /// de-duplicated list. For example, three entries with one repeat become two, and null
        /// becomes an empty list.
        /// </summary>
        public void CleanDetails()
        {
            Email = Email?.Trim();
            FirstName = FirstName?.Trim();
            LastName = LastName?.Trim();
            PhoneNumber = PhoneNumber?.Trim();
            Permissions = (Permissions ?? new List<AdminClaimType>()).Distinct().ToList();
        }
    }
}
