/*
 * Order calls: creating a sales order or a multi-SIM sales order, retrieving orders by order id as
 * an array, and changing a subscriber's SIM.
 */
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.OrderServices;
using TorroRex.Entities.Database.Models.SubscriberServices;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IHuaweiOrderService
    {
        /// <summary>
        /// When only the request is passed, commitment is null, IsHyprid is false and isNewPool is
        /// true.
        /// </summary>
        Task<CreateSaleOrderRspMsg> CreateSalesOrder(CreateSaleOrderRequest request, CommitmentView commitment = null, bool IsHyprid = false,bool isNewPool =true);
        Task<CreateSaleOrderRspMsg> CreateMultiSimSalesOrder(CreateSaleOrderRequest request, string accountId,bool isNewPool =true);
        Task<RetrievedOrders[]> RetrieveOrder(string orderId);
        Task<ChangeSubSIMRspMsg> ChangeSubSIMReq(ChangeSubSIMRequest request);
    }
}
