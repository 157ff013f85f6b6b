/*
 * Mobile view of a ticket list entry, built from the raw response in one language with a
 * separately supplied line-deactivation flag.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.EtisalModels.GetAllTTByNumber
{
    public class MobileGetAllTTByNumberDTO
    {
        public string Id { get; set; }
        public string Channel { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        public string RequestType { get; set; }
        public string MainRequest { get; set; }
        public DateTime CreationDateTime { get; set; }
        public bool IsLineDeactivation { get; set; }

        public MobileGetAllTTByNumberDTO(GetAllTTByNumberResponse response, ServiceLanguage language, bool isLineDeactivation)
        {
            // Any language other than English selects the Ar fields, e.g. Arabic gives StatusAr,
            // RequestTypeAr and MainRequestAr.
            bool english = language == ServiceLanguage.English;
            // The response must be non-null; unlike the by-id view, there is no null-conditional
            // access here.
            Id = response.Id;
            // Channel and Title are copied unlocalized; no Ar variant exists for them.
            Channel = response.Channel;
            Title = response.Title;
            Status = english ? response.Status : response.StatusAr;
            RequestType = english ? response.RequestType : response.RequestTypeAr;
            MainRequest = english ? response.MainRequest : response.MainRequestAr;
            CreationDateTime = response.CreationDateTime;
            IsLineDeactivation = isLineDeactivation;
        }
    }
}
