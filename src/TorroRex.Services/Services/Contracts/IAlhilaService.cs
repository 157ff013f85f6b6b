/*
 * Declares customer lifecycle calls sharing one request and response type: create, activate,
 * deactivate and update, plus a check by phone number.
 */
using TorroRex.Entities.API.Models.Prireno;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IAlhilaService
    {
        Task<CreateCustomerResponse> Create(CreateCustomerRequest request);

        Task<CreateCustomerResponse> Activate(CreateCustomerRequest request);

        Task<CreateCustomerResponse> Deactivate(CreateCustomerRequest request);

        Task<CreateCustomerResponse> Update(CreateCustomerRequest request);

        Task<CheckCustomerResponse> Check(string phoneNumber);

        /// <summary>
        /// Blue customer calls take domain values instead: creation from a sale order and primary
        /// plan, and changes from an old to a new offer id with a PrirenoActionType.
        /// </summary>
        Task CreateBlueCustomer(
            CreateSaleOrderRequest orderReq,
            PrimaryPlan primaryPlan,
            int clientId);

        Task ChangeBlueCustomer(
            string msisdn,
            string newofferId,
            string oldOfferId,
            int clientId,
            PrirenoActionType actionType);
    }
}
