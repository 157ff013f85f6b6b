/*
 * SIM activation for new subscriptions, junior SIMs, extra SIMs and SIM replacement, plus an
 * argument-free retry pass for extra-SIM activations. All four activation methods default the
 * exception flag to eSIM and the language to Arabic.
 */
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IOnboardingService
    {
        /// <summary>
        /// This is the only method here that also takes an order type, which defaults to
        /// OrderType.Onboarding.
        /// </summary>
        Task<SimActivationResponseDTO> ActivateSim(SimActivationRequest request, int clientId, IndividualServiceExceptionFlag exceptionFlag = IndividualServiceExceptionFlag.eSIM, OrderType orderType = OrderType.Onboarding,
                                                    ServiceLanguage language = ServiceLanguage.Arabic);
        Task<SimActivationResponseDTO> ActivateBlueJuniorSim(SimBlueJuniorActivationRequest request, int clientId, IndividualServiceExceptionFlag exceptionFlag = IndividualServiceExceptionFlag.eSIM,
                                                    ServiceLanguage language = ServiceLanguage.Arabic);
        /// <summary>
        /// This returns an ExtraSimActivationResponseDTO rather than the SimActivationResponseDTO
        /// the other activations return.
        /// </summary>
        Task<ExtraSimActivationResponseDTO> ActivateExtraSim(SimActivationRequest request, int clientId, IndividualServiceExceptionFlag exceptionFlag = IndividualServiceExceptionFlag.eSIM,
                                                    ServiceLanguage language = ServiceLanguage.Arabic);
        /// <summary>
        /// Unlike the others, the client id here is nullable, and a session token type is required.
        /// </summary>
        Task<SimActivationResponseDTO> ActivateSimReplacement(SimReplacementActivationRequest request, int? clientId, SessionTokenType sessionToken,
                                                    IndividualServiceExceptionFlag exceptionFlag = IndividualServiceExceptionFlag.eSIM, ServiceLanguage language = ServiceLanguage.Arabic);

        Task RetryExtraSimActivation();
    }
}
