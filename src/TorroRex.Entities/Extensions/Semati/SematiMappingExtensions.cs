using TorroRex.Common.Configuration;
using TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService;
using TorroRex.Entities.API.Models.SematiModels.LoginService;
using TorroRex.Entities.Database.Models.Semati.CheckEligibilityService;
using TorroRex.Entities.Database.Models.Semati.LoginService;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Extensions.Semati
{
    public static class SematiMappingExtensions
    {
        public static LoginServiceRequest Map(this LoginServiceRequestModel model, SematiSettings settings, string operatorTCN)
        {
            return new LoginServiceRequest
            {
                EmployeeId = settings.EmployeeId,
                OperatorTCN = operatorTCN,
                UserName = model.UserName,
                Password = model.Password
            };
        }

        public static CheckEligibilityServiceRequest Map(this CheckEligibilityServiceRequestModel model, string employeeId, string operatorTCN, int nationalityCode, byte? nationalityType, ActionType actionType, LineType lineType)
        {
            return new CheckEligibilityServiceRequest
            {
                EmployeeId = employeeId,
                OperatorTCN = operatorTCN,
                PersonId = model.PersonId,
                PersonIdType = nationalityType ?? 0,
                NationalityCode = nationalityCode,
                ActionType = actionType,
                Mobile = new MobileInfo
                {
                    SubscriptionType = model.SubscriptionType == PaymentType.Postpaid ? SubscriptionType.Postpaid : SubscriptionType.Prepaid,
                    LineType = lineType
                }
            };
        }
    }
}
