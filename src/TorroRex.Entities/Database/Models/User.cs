/*
 * Holds an account's identity, contact, password-reset, status and audit fields, and builds or
 * refreshes them from two request models. FromAdministratorDetails gives a new user a fresh Guid
 * and then copies the administrator fields through ExtractAdministratorDetails, which also updates
 * an existing user in place. FromRegisterModel copies the registration fields into a new user.
 */
using System;
using TorroRex.Entities.API.Models.UserModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class User
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string Password { get; set; }
        public string PasswordResetToken { get; set; }
        public DateTime? PasswordResetTokenExpiration { get; set; }
        public ActiveStatus Status { get; set; }
        public bool IsApiUser { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public static User FromAdministratorDetails(AdministratorDetailView details)
        {
            var user = new User { Guid = Guid.NewGuid() };
            user.ExtractAdministratorDetails(details);
            return user;
        }

        public static User FromRegisterModel(RegisterModel model)
        {
            // Only the email is trimmed of surrounding whitespace; a null email stays null through
            // ?. instead of throwing.
            return new User
            {
                Email = model.Email?.Trim(),
                FirstName = model.FirstName,
                LastName = model.LastName,
                PhoneNumber = model.PhoneNumber
            };
        }

        /// <summary>
        /// Overwrites only email, names, phone and status; the password, reset token, Guid and
        /// audit fields keep their current values.
        /// </summary>
        public void ExtractAdministratorDetails(AdministratorDetailView details)
        {
            Email = details.Email;
            FirstName = details.FirstName;
            LastName = details.LastName;
            PhoneNumber = details.PhoneNumber;
            Status = details.Status;
        }
    }
}
