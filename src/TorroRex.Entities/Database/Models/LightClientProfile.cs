/*
 * Reduced client profile built from a ClientProfileInfo plus a PIN hint, line relationship, T2
 * flag and profile type. This constructor is the only way to create one.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class LightClientProfile
    {
        public int ClientId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public ClientStatus Status { get; set; }
        public string PINCodeHint { get; set; }
        public CurrentLineRelationship CurrentLineRelationship { get; set; }
        public bool? IsT2Enabled { get; set; }
        public byte ProfileType { get; set; }

        public LightClientProfile(ClientProfileInfo profile, string pinCodeHint, CurrentLineRelationship relationship, bool? isT2Enabled, byte profileType)
        {
            ClientId = profile.Id;
            FirstName = profile.FirstName;
            LastName = profile.LastName;
            // Prefers CommunicationEmail and falls back to Email when it is null, empty or
            // whitespace; for example, "  " gives profile.Email. A null profile throws before this
            // line.
            Email = string.IsNullOrWhiteSpace(profile.CommunicationEmail) ? profile.Email : profile.CommunicationEmail;
            PhoneNumber = profile.RdbPhoneNumber;
            Status = profile.Status;
            PINCodeHint = pinCodeHint;
            CurrentLineRelationship = relationship;
            IsT2Enabled = isT2Enabled;
            ProfileType = profileType;
        }
    }
}
