/*
 * Three calls that add or update a MailChimp.Net Member from client data, SIM order data or SIM
 * activation data.
 */
using MailChimp.Net.Models;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.MailChimpModel;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IMailChimpService
    {
        Task<Member> MemberAddOrUpdateAsync(MemberDTO client);
        Task<Member> OrderSimAddOrUpdateAsync(SimOrderData simOrder);
        Task<Member> ActivateSimAddOrUpdateAsync(SimActivateData simActivateData);
    }
}
