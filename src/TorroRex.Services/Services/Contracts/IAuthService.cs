using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Auth;
using TorroRex.Entities.API.Models.Auth.Mobile;
using TorroRex.Entities.API.Models.Auth.Open;
using TorroRex.Entities.API.Models.GamingModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts
{
    public interface IAuthService
    {
        Task<TokenModel> Login(LoginModel loginModel, SessionTokenType sessionTokenType);

        /// <summary>
        /// This method used for normal login process (add new user process from huawei)
        /// </summary>
        /// <param name="phoneNumber"> phone number to add</param>
        /// <param name="huaweiUser">
        /// Huawei user who want to login
        /// if it is null we will get user from huawei api customer/query
        /// it not be null in case of subscribe to QR
        /// </param>
        /// <returns>
        /// Client msisdn 
        /// </returns>
        Task<ClientMsisdn> AddNewClient(string phoneNumber, CustomerInformationDTO huaweiUser = null);

        Task<SessionToken> QuickLogin(LoginMobile loginModel, SessionTokenType sessionTokenType);

        Task<SessionToken> Login(LoginMobileWithPassword loginMobileWithPassword, SessionTokenType sessionTokenType, ServiceLanguage language);

        Task<SessionToken> SwitchLine(SwitchLineRequest request, int clientId, SessionTokenType sessionTokenType, int? primaryClientId = null);

        Task<SessionToken> Login(LoginMobile login, SessionTokenType sessionTokenType, ServiceLanguage language);

        Task<SessionToken> Login(OpenLoginModel login);

        Task ValidateRegistration(
            RegistrationMobile registration,
            ActionType action,
            SessionTokenType sessionTokenType);

        Task<Client> SignUp(RegistrationMobile registration, ServiceLanguage language, ActionType action);

        Task<SessionToken> GenerateGameSessionToken(GenerateGameSessionTokenRequest request, int clientId);

        Task DeleteGameToken(int clientId, int gameConfigId);
    }
}
