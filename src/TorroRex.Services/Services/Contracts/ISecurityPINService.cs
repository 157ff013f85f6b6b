/*
 * Declares an awaited contract for setting and checking a security PIN and fetching a
 * last-two-digits hint, with separate members for guests.
 */
using TorroRex.Entities.API.Models.SecurityPINModels;
using System.Threading.Tasks;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts
{
    public interface ISecurityPINService
    {
        Task SetPIN(SecurityPINRequestModel request,int clientId);
        /// <summary>
        /// The registered-user overload needs a clientId. The guest overload below identifies the
        /// caller through its request instead.
        /// </summary>
        Task ValidatePIN(SecurityPINRequestModel request, int clientId, ServiceLanguage language);
        Task<SecurityPINHintResponseDTO> GetLastTwoDigits(int clientId);

        #region Guest User methods
        Task ValidatePIN(GuestSecurityPINRequest request, ServiceLanguage language);
        /// <summary>
        /// Takes an encrypted string and returns the same hint DTO as GetLastTwoDigits.
        /// </summary>
        Task<SecurityPINHintResponseDTO> DecryptLastTwoDigits(string lastTwoDigits);
        #endregion
    }
}
