/*
 * Semati eligibility check request. It adds the employee id, operator TCN, person id with its
 * numeric id type, nationality code, action type, and the line's subscription type and line type.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models.Semati.CheckEligibilityService
{
    public class CheckEligibilityServiceRequest : BaseSematiRequest
    {
        public string EmployeeId { get; set; }
        public string OperatorTCN { get; set; }
        public string PersonId { get; set; }
        public int PersonIdType { get; set; }
        public int NationalityCode { get; set; }
        public ActionType ActionType { get; set; }
        public MobileInfo Mobile { get; set; }
    }
}
