/*
 * Mobile detail view of one ticket, localizing the response into English or Arabic and taking the
 * mobile number and line-deactivation flag from the caller.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.EtisalModels.GetTTByID
{
    public class MobileGetTTByIDDTO
    {
        public string Id { get; set; }
        public string MobileNumber { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string RequestType { get; set; }
        public string MainRequest { get; set; }
        public string SubRequest1 { get; set; }
        public string SubRequest2 { get; set; }
        public DateTime CreationDateTime { get; set; }
        public bool IsLineDeactivation { get; set; }

        public MobileGetTTByIDDTO(string mobileNumber, GetTTByIDResponse response, ServiceLanguage language, bool isLineDeactivation)
        {
            bool english = language == ServiceLanguage.English;
            // Taken from the argument, not from the response's own MobileNumber.
            MobileNumber = mobileNumber;
            // Every read is null-conditional, so a null response yields null strings rather than
            // an exception.
            Id = response?.Id;
            Title = response?.Title;
            Description = response?.Description;
            // Non-English languages take the Ar fields; e.g. English shows Status, any other
            // language shows StatusAr.
            Status = english ? response?.Status : response?.StatusAr;
            RequestType = english ? response?.RequestType : response?.RequestTypeAr;
            MainRequest = english ? response?.MainRequest : response?.MainRequestAr;
            SubRequest1 = english ? response?.SubRequest1 : response?.SubRequest1Ar;
            SubRequest2 = english ? response?.SubRequest2 : response?.SubRequest2Ar;
            // With a null response this falls back to default(DateTime), i.e. DateTime.MinValue.
            CreationDateTime = response?.CreationDateTime ?? default;
            IsLineDeactivation = isLineDeactivation;
        }
    }
}
