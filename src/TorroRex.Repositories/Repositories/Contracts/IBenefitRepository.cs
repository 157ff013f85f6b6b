/*
 * Declares benefit queries on top of the base repository, for admin views and for mobile views.
 * The mobile listings come in pairs: a client form that takes a clientId and a guest form that
 * does not. Both forms take the caller's parameters and a ServiceLanguage and return
 * BenefitMobileView rows.
 */
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitModels.Mobile;
using TorroRex.Entities.API.WebParams.Base;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IBenefitRepository : IBaseRepository<Benefit>
    {
        Task<IEnumerable<Benefit>> GetAllActive();

        /// <summary>
        /// Returns BenefitPushNotificationView rows for one benefit, not Benefit records.
        /// </summary>
        Task<IEnumerable<BenefitPushNotificationView>> GetBenefitNotificationView(int benefitId);

        Task<Benefit> GetByGame(int gameId);

        Task<Benefit> GetDetails(int benefitId);

        Task<IEnumerable<BenefitMobileView>> GetBenefitOffersMobile(BenefitOfferParameters parameters, ServiceLanguage language, int clientId);

        /// <summary>
        /// The guest form of GetBenefitOffersMobile: same parameters and language, but no client
        /// id.
        /// </summary>
        Task<IEnumerable<BenefitMobileView>> GetGuestBenefits(BenefitOfferParameters parameters, ServiceLanguage language);

        Task<IEnumerable<BenefitMobileView>> GetFeaturedBenefitsMobile(BenefitOfferParameters parameters, ServiceLanguage language, int clientId);

        /// <summary>
        /// The guest form of GetFeaturedBenefitsMobile.
        /// </summary>
        Task<IEnumerable<BenefitMobileView>> GetFeaturedGuestBenefitsMobile(BenefitOfferParameters parameters, ServiceLanguage language);

        Task<IEnumerable<BenefitMobileView>> GetShopBenefitsMobile(ShopBenefitParameters parameters, ServiceLanguage language);

        /// <summary>
        /// The client form of GetShopBenefitsMobile: the same as the overload above, with a client
        /// id added.
        /// </summary>
        Task<IEnumerable<BenefitMobileView>> GetShopBenefitsMobile(ShopBenefitParameters parameters, ServiceLanguage language, int clientId);

        /// <summary>
        /// Unlike the other mobile lists, this takes ExtendedWebParameters and returns
        /// RedeemedBenefitMobileView rows.
        /// </summary>
        Task<IEnumerable<RedeemedBenefitMobileView>> GetRedeemedBenefitsMobile(int clientId, ExtendedWebParameters parameters);

        Task<BenefitMobileView> GetMobileDetails(int benefitId);

        Task<IEnumerable<Benefit>> GetAllSoftDeleted();
    }
}
