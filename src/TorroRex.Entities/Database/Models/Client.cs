/*
 * A client account: number, e-mail, names in two languages, nationality, identity, status,
 * password data and login counters. Two factories build new clients. One works from the customer
 * record returned for a number, and the other from the sign-up form with an already hashed
 * password. Clone gives a shallow copy of every property.
 */
using System;
using TorroRex.Entities.API.Models.Auth.Mobile;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Client
    {
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string HuaweiCustomerId { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool IsNewUser { get; set; }
        public DateTime? SubscriptionDate { get; set; }
        public string CommunicationEmail { get; set; }
        public int Nationality { get; set; }
        public string NationalityId { get; set; }
        public byte? NationalityType { get; set; }
        public Eligibility Eligibility { get; set; }
        public string FirstNameAR { get; set; }
        public string LastNameAR { get; set; }
        public Guid Guid { get; set; }
        public bool? IsNewPool { get; set; }
        public string HuaweiAccountId { get; set; }
        public bool InterestsSelected { get; set; }
        public ClientStatus Status { get; set; }
        public SimType? SimType { get; set; }
        public string Password { get; set; }
        public DateTime RegistrationDate { get; set; }
        public DateTime? BirthDate { get; set; }
        public Gender? Gender { get; set; }
        public string FatherName { get; set; }
        public string FatherNameAR { get; set; }
        public string GrandFatherName { get; set; }
        public string GrandFatherNameAR { get; set; }
        public string PasswordResetToken { get; set; }
        public DateTime? PasswordResetTokenExpiration { get; set; }
        public ServiceLanguage Language { get; set; }
        /// <summary>
        /// FailedAttempt starts at zero in both factories, as neither one sets it.
        /// </summary>
        public int FailedAttempt { get; set; }

        /// <summary>
        /// MemberwiseClone copies fields one by one, so both copies share the same string
        /// references. Every property here is a value or a string, so changing a property on one
        /// copy does not show in the other.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        // A client made from the BSS customer that owns the number; the e-mail stays "NOT SET" until the BSS gives one.
        public static Client FromHuaweiCustomerInfo(CustomerInformationDTO customer, string phoneNumber)
        {
            // Password is always, and Email sometimes, the placeholder NOT SET. PaymentType,
            // Nationality and the other unset fields keep their defaults, and IsNewUser stays
            // false.
            return new Client
            {
                PhoneNumber = phoneNumber,
                Email = string.IsNullOrWhiteSpace(customer.Email) ? "NOT SET" : customer.Email,
                FirstName = customer.Name?.FirstName,
                LastName = customer.Name?.LastName,
                Guid = Guid.NewGuid(),
                Password = "NOT SET",
                Status = ClientStatus.Active,
                RegistrationDate = DateTime.UtcNow,
                SubscriptionDate = DateTime.UtcNow
            };
        }

        // A new client from the sign-up form; the password key is the client's Guid, which hashed the password.
        public static Client FromRegistrationInputs(RegistrationMobile registration, Guid passwordKey, ServiceLanguage language, string encryptedPassword)
        {
            // IsNewUser is true here but not in FromHuaweiCustomerInfo, and SubscriptionDate is
            // left null.
            return new Client
            {
                PhoneNumber = registration.PhoneNumber,
                Email = registration.Email,
                PaymentType = registration.PaymentType,
                Nationality = registration.Nationality,
                NationalityId = registration.NationalityId,
                NationalityType = (byte?)registration.NationalityType,
                Guid = passwordKey,
                Password = encryptedPassword,
                Language = language,
                IsNewUser = true,
                Status = ClientStatus.Active,
                RegistrationDate = DateTime.UtcNow
            };
        }

        /// <summary>
        /// IsActive is a flag separate from Status; neither factory sets it, so it starts false.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
