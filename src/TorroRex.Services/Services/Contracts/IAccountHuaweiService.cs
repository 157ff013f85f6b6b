/*
 * Declares asynchronous account queries keyed mostly by phone or service number: balances and free
 * units, purchased supplementary offerings, account information, subscriptions, client balance
 * details, unbilled amounts and a coin balance. Several calls also take a ServiceLanguage and a
 * nullable current user id.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.AccountServices;
using TorroRex.Entities.Database.Models.XMLResponses.AccountServices;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IAccountHuaweiService
    {
        Task<AccountBalanceAndFreeUnitDTO> QueryBalanceAndFreeUnit(string phoneNumber, ServiceLanguage language = ServiceLanguage.English);

        Task<AccountBalanceAndFreeUnitDTO> QueryPurchasedSupplementaryOfferings(
            string phoneNumber,
            ServiceLanguage language,
            int? currentUserId);

        /// <summary>
        /// Takes an existing balance and free-unit DTO along with the number and returns the same
        /// DTO type, so a prior QueryBalanceAndFreeUnit result can be passed in.
        /// </summary>
        Task<AccountBalanceAndFreeUnitDTO> PurchasedSupplementaryOfferings(
            AccountBalanceAndFreeUnitDTO balanceAndFreeUnit,
            string phoneNumber,
            ServiceLanguage language,
            int? currentUserId);

        Task<AccountInformationDTO> QueryAccountInformation(string serviceNumber);

        Task<AllSubscriptions> GetSubscriptionsList(string phoneNumber, ServiceLanguage language, int? currentUserId);

        Task<QueryBalanceAndFreeUnitRspMsgFreeUnitDetail> GetFreeUnitByPhoneNUmberAndOfferingId(
            string phoneNumber,
            string offeringId);

        Task<AccountDetailsDTO> QueryClientBalanceDetails(string phoneNumber);

        Task<decimal> QueryUnBilledAmount(UnbilledAmountRequest request, string primaryOfferingId);

        Task<QueryAcctInfoRspMsg> QueryAccountInformationBase(string serviceNumber);

        /// <summary>
        /// Differs from the similarly named method above in spelling and in its extra supplementary
        /// offering id; callers must pick the one whose parameter list they need.
        /// </summary>
        Task<QueryBalanceAndFreeUnitRspMsgFreeUnitDetail> GetFreeUnitByPhoneNumberAndOfferingId(
            string phoneNumber,
            string offeringId,
            string suppOfferingId);

        Task<AccountDetailsDTO> GetClientBalanceDetails(string phoneNumber, PrimaryPlan purchasedPlanDb, ServiceLanguage language);

        /// <summary>
        /// Returns the coin balance as a decimal; language defaults to English.
        /// </summary>
        Task<decimal> queryBlueGigaCoin(QueryBalanceRequest request, ServiceLanguage language = ServiceLanguage.English);
    }
}
