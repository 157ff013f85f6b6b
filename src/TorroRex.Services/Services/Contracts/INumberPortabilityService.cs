/*
 * The port-in flow for bringing a number over: validating and submitting an application, reading
 * the client's order, requesting the port-in and checking order status. Several members default
 * the language to Arabic.
 */
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface INumberPortabilityService
    {
        Task<NumberPortingApplicationResponse> SubmitPortInApplication(SubmitPortInApplication request, int? clientId);
        Task<PortInApplicationDTO> GetOrder(int? clientId, ServiceLanguage language = ServiceLanguage.Arabic);
        Task ValidatePortNumber(SubmitPortInApplication request);
        /// <summary>
        /// When callers omit them, exceptionFlag defaults to IndividualServiceExceptionFlag.eSIM
        /// and language defaults to Arabic.
        /// </summary>
        Task<SubmitPortInResponseDTO> RequestPortIn(RequestPortInRequest request, int clientId, IndividualServiceExceptionFlag exceptionFlag = IndividualServiceExceptionFlag.eSIM,
                                                    ServiceLanguage language = ServiceLanguage.Arabic);
        /// <summary>
        /// clientAddressId may be null, while the order id here is required.
        /// </summary>
        Task CheckMNPOrderStatus(PortInRequest portInRequest, int orderId, int? clientAddressId, ServiceLanguage language);
        Task CheckMNPStatus(int? orderId, int clientId, ServiceLanguage serviceLanguage);
    }
}
