/*
 * Picks an eSIM from a pool and creates sales orders for single or multiple SIMs.
 */
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.InventoryServices;
using TorroRex.Entities.Database.Models.OrderServices;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPickEsimService
    {
        Task<PickESimResponse> PickEsim(PickESIMBody pickESIMBody, bool isNewPool);
        /// <summary>
        /// commitment defaults to null, IsHyprid to false and isNewPool to true; the multi-SIM
        /// variant takes an account id instead.
        /// </summary>
        Task<CreateSaleOrderRspMsg> CreateSalesOrder(CreateSaleOrderRequest request, CommitmentView commitment = null, bool IsHyprid = false, bool isNewPool = true);
        Task<CreateSaleOrderRspMsg> CreateMultiSimSalesOrder(CreateSaleOrderRequest request,string accountId);
    }
}
