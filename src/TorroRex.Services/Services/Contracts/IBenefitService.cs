/*
 * Declares benefit management for admins and mobile clients: adding with an accompanying stream,
 * updating, reading details and deleting, plus mobile listings of offers, featured and shop
 * benefits, redeemed history and details, a deletion job and an active list.
 */
using System.IO;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitModels.Mobile;
using TorroRex.Entities.API.Models.CarouselModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts
{
    public interface IBenefitService
    {
        Task<BenefitWithAttachmentsDetails> Add(BenefitWithAttachmentsDetails details, Stream excel, int userId);

        Task<BenefitWithAttachmentsDetails> Update(
            int id,
            BenefitWithAttachmentsDetails details,
            int userId);

        Task<BenefitWithAttachmentsDetails> GetDetails(int benefitId);

        /// <summary>
        /// Mobile listing calls take a nullable client id, so they also accept calls with no
        /// client.
        /// </summary>
        Task<BenefitOffersViewMobile> GetBenefitOffersMobile(
            BenefitOfferParameters parameters,
            ServiceLanguage language,
            int? clientId);

        Task<BenefitFeaturedViewMobile> GetFeaturedBenefitsMobile(
            BenefitOfferParameters parameters,
            ServiceLanguage language, int? clientId);

        Task<BenefitFeaturedViewMobile> GetShopBenefits(
            ShopBenefitParameters parameters,
            ServiceLanguage language, int? clientId);

        /// <summary>
        /// Takes an id, not a nullable client id, alongside ExtendedWebParameters.
        /// </summary>
        Task<RedeemedBenefitsHistoryMobile> GetRedeemedBenefitsMobile(
            int id,
            ServiceLanguage language,
            ExtendedWebParameters parameters);

        Task<BenefitDetailsMobile> GetMobileDetails(int benefitId, ServiceLanguage language, int? clientId);

        Task Delete(int id);

        /// <summary>
        /// Delete removes one benefit by id, while DeleteBenefitsJob takes no arguments.
        /// </summary>
        Task DeleteBenefitsJob();

        Task<BaseListResponse<BenefitDTO>> GetAllActiveBenfits();
    }
}
