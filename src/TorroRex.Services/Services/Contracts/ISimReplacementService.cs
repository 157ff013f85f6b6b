using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.SubscriberServices;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    /// <summary>
    /// Declares two awaited SIM change operations. One takes a raw request and the other an order,
    /// and both return ChangeSubSIMRspMsg.
    /// </summary>
    public interface ISimReplacementService
    {
        Task<ChangeSubSIMRspMsg> ChangeSubSIMReq(ChangeSubSIMRequest request);
        Task<ChangeSubSIMRspMsg> ActivateSimReplacement(OtoOrder order);
    }
}
