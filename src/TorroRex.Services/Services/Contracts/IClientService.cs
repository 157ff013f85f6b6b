/*
 * Declares the broad client contract: password changes, resets and reset codes, profile reads of
 * several weights, grid listings with totals, nationality and national-id changes, extra and
 * junior SIM queries and activation, and client cloning. Most reads take a nullable client id.
 * Profile reads also take an optional primary client id and a language that defaults to EN.
 * Several members share a parameter shape and differ mainly in the type or detail of what they
 * return.
 */
using TorroRex.Entities.API.Models.Auth;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.API.Models.NationalityModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.Semati.IndividualService;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Enums.Customer;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IClientService
    {
        Task ChangePassword(ChangePasswordDTO changePasswordDto, int clientId, ServiceLanguage language);
        Task CancelSimReplacementOrder(string msisdn);
        Task<Client> Get(int id);
        Task<string> GetNationalityId(string phoneNumber);
        Task<ClientDetailView> GetDetails(int id);
        Task<BaseListResponse<ClientGridView>> GetGridView(ClientParameters parameters);
        Task<ClientTotals> GetClientTotals(ClientParameters parameters);
        Task<TotalsBase<ClientGridView>> GetTotalsWithData(ClientParameters parameters);
        /// <summary>
        /// When omitted, primaryClientId defaults to null and language to ServiceLanguage.EN.
        /// GetMobileClientProfile and GetLightClientProfile use the same parameters and defaults.
        /// </summary>
        Task<ClientProfileMobile> GetMobileProfile(int? clientId, int? primaryClientId = null, ServiceLanguage language = ServiceLanguage.EN);
        Task<List<ExtraSimDto>> GetMyExtraSIMs(int? clientId, int? primaryClientId = null);
        Task<GuestStatusDTO> GetGuestStatus(GuestStatusRequest guestStatusRequest, ServiceLanguage language, SessionTokenType sessionTokenType);
        Task UpdateStatus(int clientId, ClientStatus status);
        Task SendPasswordResetOTP(EmailModel email, ServiceLanguage language);
        Task SendChangePasswordEmail(Entities.API.Models.ClientModels.ChangePasswordRequest request);
        Task ResetPassword(ResetPasswordModel resetPasswordModel);
        Task ChangeNationality(ChangeNationalityRequest request);
        /// <summary>
        /// There are two overloads: one takes a client id and the other an already loaded Client.
        /// Both take the SIM type and status and return a Client.
        /// </summary>
        Task<Client> CloneClient(int clientId, SimType simType, ClientStatus clientStatus);
        Task<Client> CloneClient(Client client, SimType simType, ClientStatus clientStatus);
        Task ChangeNationalityOrNationalId(ChangeSematiNationalityRequest request, int clientId);
        Task<PasswordResetToken> VerifyPasswordResetCode(VerifyPasswordResetModel request);
        Task UpdateClientData(int id, PersonResponseModel clientData);
        Task<string> GetPhoneNumber(int? id);
        Task<ClientDataDTO> GetDefaultPhoneNumber(int? clientId);
        Task<Entities.API.Models.ExtraSimModels.MultiSimDTO> GetAllowedExtraSimInfo(int? clientId, string msisdn, ServiceLanguage language);
        Task<Entities.API.Models.ExtraSimModels.MultiSimDTO> GetAllowedJoniorSimInfo(int? clientId, string msisdn, ServiceLanguage language);
        Task RetryExtraSimActivation();
        /// <summary>
        /// Only the extra SIM orders are required. The main order, client, nationality and primary
        /// plan default to null when not passed.
        /// </summary>
        Task ActivateExtraSims(IEnumerable<ExtraSimOtoOrder> extraSimsOrder, OtoOrder mainOrder = null, Client client = null, Nationality nationality = null, PrimaryPlan primaryPlan = null);
        /// <summary>
        /// Both flags default to false, so a call with only the client id passes onlyPaid and
        /// extraSimOnly as false.
        /// </summary>
        Task<List<Entities.API.Models.OTOModels.DTO.SimDTO>> GetClientPurchasedSimList(int? clientId, bool onlyPaid = false, bool extraSimOnly = false);
        /// <summary>
        /// Synchronous, unlike most other members: takes a PrimaryPlan and returns a ProfileType
        /// directly rather than a Task.
        /// </summary>
        ProfileType GetProfileType(PrimaryPlan primaryPlan);
        Task DeleteExtraSimOrders(string email);
        Task<int> ValidateClient(int? clientId, string msisdn);
        Task UpdateCustomerInformation(UpdateCustomerProfileRequest clientData, int clientId, ServiceLanguage language);
        Task HandleClientWithoutNID();
        Task<ClientPool> CheckClientPool(string email);
        /// <summary>
        /// When omitted, clientId defaults to 0, not to null as in the members that take a nullable
        /// id.
        /// </summary>
        Task<BasicProfileData> GetBasicProfileInfo(int clientId = 0);
        Task<ClientProfileMobile> GetMobileClientProfile(int? clientId, int? primaryClientId = null, ServiceLanguage language = ServiceLanguage.EN);
        Task<LightClientProfile> GetLightClientProfile(int? clientId, int? primaryClientId = null, ServiceLanguage language = ServiceLanguage.EN);
        Task<bool> ValidateMsisdnWithClientId(int? clientId, string msisdn);
        Task<IEnumerable<ClientMsisdn>> GetAllClientMsisdns(int? clientId);
        Task<List<Entities.API.Models.OTOModels.DTO.SimDTO>> GetActiveExtraSim(int? clientId, string msisdn);
        Task<ClientMsisdn> AddNewClient(string msisdn);
    }
}
