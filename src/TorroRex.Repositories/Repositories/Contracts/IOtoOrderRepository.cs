using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IOtoOrderRepository : IBaseRepository<OtoOrder>
    {
        Task<OtoOrder> GetOrder(int id);
        Task<OtoOrder> GetByOtoOrderId(string otoOrderId);
        Task<OtoOrder> GetOtoOrder(int? clientId, DeliveryPaymentStatus paymentStatus, string boughtItemName);
        Task<OtoOrder> FilterDuplicatedOrder(int clientId, CreateDeliveryOrderModel order);
        Task<TTotals> GetTotalsWithData<TParameters, TTotals>(TParameters parameters, string countColumn) where TParameters : WebParameters where TTotals : TotalsBase<OtoOrder>, new();
        Task<TotalsBase<SimOrderReportView>> GetTotalsViewReport<TParameters, TView>(TParameters parameters, string dateColumn) where TParameters : WebParameters where TView : SimOrderReportView;
        Task<IEnumerable<SimOrderReportView>> GetSimOrderReportView();
    }
}
