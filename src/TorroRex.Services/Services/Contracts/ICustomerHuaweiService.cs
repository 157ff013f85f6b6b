/*
 * Declares customer information queries. Querying by service number, or by nationality id with a
 * Nationality, returns a CustomerInformationDTO, while the base query by service number returns a
 * QueryCustInfoRspMsg.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.CustomerServices;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ICustomerHuaweiService
    {
        Task<CustomerInformationDTO> QueryCustomerInformation(string serviceNumber);
        Task<CustomerInformationDTO> QueryCustomerInformation(string nationalityId, Nationality nationality);
        Task<QueryCustInfoRspMsg> QueryCustomerInfoBase(string serviceNumber);
    }
}
