/*
 * Holds the shared fields for individual-service requests: IAMToken, number, order id, exception
 * flag and SIM list. QueryNewMobileNumberModel and RequestNewSimModel extend it.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SematiModels.IndividualService
{
    public class BaseIndividualServiceRequestModel
    {
        public string IAMToken { get; set; }
        public string MSISDN { get; set; }
        public int OrderId { get; set; }
        public IndividualServiceExceptionFlag ExceptionFlag { get; set; }
        public List<SimInfo> SimList { get; set; }
    }
}
