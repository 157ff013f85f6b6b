/*
 * Queries and changes against subscriber offerings, mostly keyed by phone number: reading
 * purchased and available primary and supplementary offerings, changing or cancelling them,
 * changing payment type and changing credit limit. Primary changes return a string, while
 * supplementary changes and cancellation return a ChangeSupplementaryOfferingResponseDTO.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IOfferingHuaweiService
    {
        Task<PurchasedOfferingDTO> QueryPurchasedPrimaryOffering(string phoneNumber);
        Task<string> ChangePrimaryOffering(ChangeOffering primaryoffering);
        Task<IEnumerable<AvailableOfferingDTO>> QueryAvailablePrimaryOfferings(string phoneNumber);
        /// <summary>
        /// This parameterless overload asks for available primary offerings without a phone number.
        /// </summary>
        Task<IEnumerable<AvailableOfferingDTO>> QueryAvailablePrimaryOfferings();
        /// <summary>
        /// Besides the request, this takes a price as a long and a flag for sending an initial
        /// balance.
        /// </summary>
        Task<ChangeSupplementaryOfferingResponseDTO>ChangeSupplementaryMainOffering(ChangeSupplementaryOfferingRequest request, long price, bool sendInitialBalance);
        Task<IEnumerable<PurchasedOfferingDTO>> QueryPurchasedSupplementaryOfferings(string phoneNumber);
        Task<ChangeSupplementaryOfferingResponseDTO> ChangeSupplementaryOffering(ChangeSupplementaryOfferingRequest request);
        Task<IEnumerable<AvailableOfferingDTO>> QueryAvailableSupplementaryOfferings(string phoneNumber, string PrimaryOffer = null);
        Task<IEnumerable<SupplementaryOfferingDTO>> QueryAllSupplementaryOfferings();
        Task<SupplementaryOfferingDTO> QuerySupplementaryOffering(string offeringId, string phoneNumber = null, bool? CallScreenCheckEligibility = null);
        /// <summary>
        /// mode defaults to the string "0" when it is not given.
        /// </summary>
        Task<ChangeSupplementaryOfferingResponseDTO>  CancelSupplementaryOffering(CancelOffering cancelOffering, string mode = "0");
        Task<string> ChangePaymentType(ChangeOffering primaryOffering, PrimaryPlan purchasedPrimaryPlan,  Client client);
        Task ChangeCreditLimit();
    }
}
