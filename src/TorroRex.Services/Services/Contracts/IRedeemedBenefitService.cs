/*
 * Declares an awaited contract for adding, updating, redeeming, drawing winners for, counting and
 * deleting redeemed benefits.
 */
using TorroRex.Entities.API.Models.BenefitModels.Mobile;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;
using System.IO;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IRedeemedBenefitService
    {
        /// <summary>
        /// uow is optional and defaults to null, so callers may omit it or pass a unit of work they
        /// already hold. Update and ValidateChangeOfBenefitType accept it the same way.
        /// </summary>
        Task Add(int benefitId, BenefitType type, Stream streamFile, int? quantityOfUser, IUnitOfWork uow = null);
        Task Update(int benefitId, BenefitType type, int? quantityOfUser, IUnitOfWork uow = null);
        Task<RedeemedBenefitViewMobile> Redeem(RedeemBenefitAddMobile redeem, int clientId, ServiceLanguage language);
        Task ValidateChangeOfBenefitType(int benefitId, IUnitOfWork uow = null);
        Task PickWinners(int benefitId, int numberOfWinners);
        Task<int> GetRedeemedCount(int benefitId);
        Task DeleteByBenefit(int benefitId);
    }
}
