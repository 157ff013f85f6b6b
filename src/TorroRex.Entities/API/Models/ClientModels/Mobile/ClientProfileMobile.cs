/*
 * Assembles the profile a mobile client sees from a client record, its primary plan and many flags
 * computed elsewhere, choosing names by language and the contact email by availability. Two
 * constructors cover two sources: one takes a ClientProfileInfo plus T2 account, blocking, ads,
 * Hilal plan and Junior Blue dashboard flags, the other takes a full Client plus a nationality,
 * pending order ids, a promissory-note flag and loading flags. Both send plan data through
 * SetPlan, and each leaves at their defaults the properties only the other one sets.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.ClientModels.Mobile
{
    public class ClientProfileMobile
    {
        public int ClientId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string NationalityId { get; set; }
        public string NationalityName { get; set; }
        public byte? NationalityType { get; set; }
        public ClientStatus Status { get; set; }
        public string PlanOfferingId { get; set; }
        public string PlanName { get; set; }
        public PaymentType? PaymentType { get; set; }
        public string PINCodeHint { get; set; }
        public SimType? SimType { get; set; }
        public CurrentLineRelationship CurrentLineRelationship { get; set; }
        public PrimaryLineSummary PrimaryLineSummary { get; set; }
        public byte ProfileType { get; set; }
        public bool IsHilalPlan { get; set; }
        public bool? IsEnableAds { get; set; }
        public bool IsT2AccountOnHold { get; set; }
        public bool IsT2AccountActive { get; set; }
        public bool IsBlocked { get; set; }
        public int? JuniorBlueDashboardId { get; set; }
        public bool IsOffline { get; set; }
        public int? ExtraSimOrderId { get; set; }
        public int? SimReplacementOrderId { get; set; }
        public bool HasPromissoryNote { get; set; }
        public bool IsDataFound { get; set; }
        public bool IsProfileLoaded { get; set; }
        public bool ShowClientPopup { get; set; }

        /// <summary>
        /// Leaves every property at its default: zero, false or null.
        /// </summary>
        public ClientProfileMobile()
        {
        }

        /// <summary>
        /// Builds from ClientProfileInfo; NationalityName, ExtraSimOrderId, SimReplacementOrderId,
        /// HasPromissoryNote, IsDataFound, IsProfileLoaded and ShowClientPopup stay at defaults,
        /// and the nationality type arrives as a parameter.
        /// </summary>
        public ClientProfileMobile(ClientProfileInfo client, PrimaryPlan primaryPlan, string pinCodeHint, ServiceLanguage language, SimType? simType,
            CurrentLineRelationship currentLineRelationship, PrimaryLineSummary primaryLineSummary, bool isHilalPlan, bool? isEnableAds, byte profileType,
            bool isT2AccountOnHold, bool isT2AccountActive, bool isBlocked, int? juniorBlueDashboardId, bool isOffline, byte? nationalityType)
        {
            ClientId = client.Id;
            // The Arabic name is used only when the language is Arabic and FirstNameAR is
            // non-empty; Arabic with FirstNameAR "" gives FirstName. Unlike the email check, a
            // whitespace-only Arabic name is still taken.
            FirstName = language == ServiceLanguage.Arabic && !string.IsNullOrEmpty(client.FirstNameAR) ? client.FirstNameAR : client.FirstName;
            LastName = language == ServiceLanguage.Arabic && !string.IsNullOrEmpty(client.LastNameAR) ? client.LastNameAR : client.LastName;
            Email = string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.Email : client.CommunicationEmail;
            // The number comes from RdbPhoneNumber here, whereas the Client constructor reads
            // PhoneNumber.
            PhoneNumber = client.RdbPhoneNumber;
            NationalityId = client.NationalityId;
            Status = client.Status;
            // SetPlan accepts a null plan, leaving offering id, plan name and payment type null.
            SetPlan(primaryPlan, language);
            PINCodeHint = pinCodeHint;
            SimType = simType;
            CurrentLineRelationship = currentLineRelationship;
            PrimaryLineSummary = primaryLineSummary;
            IsHilalPlan = isHilalPlan;
            IsEnableAds = isEnableAds;
            ProfileType = profileType;
            IsT2AccountOnHold = isT2AccountOnHold;
            IsT2AccountActive = isT2AccountActive;
            IsBlocked = isBlocked;
            JuniorBlueDashboardId = juniorBlueDashboardId;
            IsOffline = isOffline;
            NationalityType = nationalityType;
        }

        /// <summary>
        /// Builds from a full Client; IsHilalPlan, IsEnableAds, IsT2AccountOnHold,
        /// IsT2AccountActive, IsBlocked and JuniorBlueDashboardId stay at defaults.
        /// </summary>
        public ClientProfileMobile(Client client, PrimaryPlan primaryPlan, Nationality nationality, string pinCodeHint, int? extraSimOrderId, int? simReplacementOrderId,
            ServiceLanguage language, SimType? simType, bool hasPromissoryNote, CurrentLineRelationship currentLineRelationship, PrimaryLineSummary primaryLineSummary,
            byte profileType, bool isOffline, bool isDataFound, bool isProfileLoaded, bool showClientPopup)
        {
            ClientId = client.Id;
            FirstName = language == ServiceLanguage.Arabic && !string.IsNullOrEmpty(client.FirstNameAR) ? client.FirstNameAR : client.FirstName;
            LastName = language == ServiceLanguage.Arabic && !string.IsNullOrEmpty(client.LastNameAR) ? client.LastNameAR : client.LastName;
            Email = string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.Email : client.CommunicationEmail;
            PhoneNumber = client.PhoneNumber;
            NationalityId = client.NationalityId;
            // A null nationality gives a null NationalityName; with Arabic the Arabic name is
            // taken even if empty, with no fallback to English.
            NationalityName = language == ServiceLanguage.Arabic ? nationality?.NameAR : nationality?.NameEN;
            // Read from the client here, while the other constructor receives it separately.
            NationalityType = client.NationalityType;
            Status = client.Status;
            SetPlan(primaryPlan, language);
            PINCodeHint = pinCodeHint;
            ExtraSimOrderId = extraSimOrderId;
            SimReplacementOrderId = simReplacementOrderId;
            SimType = simType;
            HasPromissoryNote = hasPromissoryNote;
            CurrentLineRelationship = currentLineRelationship;
            PrimaryLineSummary = primaryLineSummary;
            ProfileType = profileType;
            IsOffline = isOffline;
            IsDataFound = isDataFound;
            IsProfileLoaded = isProfileLoaded;
            ShowClientPopup = showClientPopup;
        }

        /// <summary>
        /// Every value goes through ?., so a missing plan yields nulls rather than an exception;
        /// any non-Arabic language gets NameEN.
        /// </summary>
        private void SetPlan(PrimaryPlan primaryPlan, ServiceLanguage language)
        {
            PlanOfferingId = primaryPlan?.OfferingId;
            PlanName = language == ServiceLanguage.Arabic ? primaryPlan?.NameAR : primaryPlan?.NameEN;
            PaymentType = primaryPlan?.PaymentType;
        }
    }
}
