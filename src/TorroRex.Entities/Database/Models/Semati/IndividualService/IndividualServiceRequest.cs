/*
 * Semati individual service request. Besides the base API key it carries the employee id, operator
 * TCN, person id with its numeric id type, nationality code, IAM token, mobile number,
 * subscription type and a list of SIM entries.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models.Semati.IndividualService
{
    public class IndividualServiceRequest : BaseSematiRequest
    {
        public string EmployeeId { get; set; }
        public string OperatorTCN { get; set; }
        public string PersonId { get; set; }
        public int PersonIdType { get; set; }
        public int NationalityCode { get; set; }
        public string IAMToken { get; set; }
        public string MobileNumber { get; set; }
        public SubscriptionType SubscriptionType { get; set; }
        public List<IndividualServiceSim> Sims { get; set; }
    }
}
