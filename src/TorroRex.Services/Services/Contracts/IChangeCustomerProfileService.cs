/*
 * Declares one asynchronous call that takes a CustomerInfo and returns a ChangeCustProfileRspMsg.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.XMLResponses.CustomerServices;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IChangeCustomerProfileService
    {
        Task<ChangeCustProfileRspMsg> ChangeCustomerInfo(CustomerInfo customerInfo);
    }
}
