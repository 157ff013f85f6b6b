/*
 * Builds the Semati login, eligibility and activation request objects from the app's request
 * models. Operator and employee identifiers come from settings or arguments, and activation takes
 * its person data from the client record and its nationality from the schema row. Each method only
 * maps values and makes no calls out.
 */
using TorroRex.Common.Configuration;
using TorroRex.Entities.API.Models.SematiModels;
using TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService;
using TorroRex.Entities.API.Models.SematiModels.LoginService;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.Semati.CheckEligibilityService;
using TorroRex.Entities.Database.Models.Semati.LoginService;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Extensions.Semati
{
    public static class SematiMappingExtensions
    {
        /// <summary>
        /// The employee id comes from settings, while the operator TCN and the credentials come
        /// from the caller.
        /// </summary>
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

        /// <summary>
        /// A null nationality type gives PersonIdType 0. Only PaymentType.Postpaid, value 11, and
        /// its aliases such as PostPaid and POSTPAID give a postpaid subscription; every other
        /// value, Unknown included, gives prepaid.
        /// </summary>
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

        // The person is asked in Nafath for the action; a client portal citizen's nationality goes with it.
        public static InitiateActivationRequest MapInitiateActivation(this InitiateActivationRequestModel model, SematiSettings settings, Client client, Nationality nafathSchema)
        {
            // Service is the action type's member name; a null client or schema leaves PersonId or
            // Nationality null instead of throwing.
            return new InitiateActivationRequest
            {
                Service = model.ActionType.ToString(),
                PersonId = client?.NationalityId,
                Nationality = nafathSchema?.SematiNationalityId.ToString(),
                MSISDN = model.MSISDN
            };
        }
    }
}
