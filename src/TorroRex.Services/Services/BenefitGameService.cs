/*
 * Runs the paid games attached to benefits and the admin screens for their configurations, using
 * repositories for local data and account services for balances and charges. PayForGame validates
 * the client and the game's benefit and reads the price for a label from the game's JSON
 * configuration. It then writes a payment record, tries the charge, and saves the record again
 * with the outcome. GetPlayerInformation combines the client profile, the account balance, payment
 * history and a ticket flag. The remaining methods add, read, update, delete, list and total game
 * configuration rows.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.GamingModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Extensions;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;
using System.Linq;
using TorroRex.Common.Extensions;

namespace TorroRex.Services.Services
{
    public class BenefitGameService : BaseService, IBenefitGameService
    {
        private readonly IBenefitGameRepository _benefitGameRepository;
        private readonly IClientService _clientService;
        private readonly IBenefitRepository _benefitRepository;
        private readonly IAccountsReceivablesHuaweiService _accountService;
        private readonly IBenefitGamePaymentRepository _benefitGamePaymentRepository;
        private readonly ILogger<BenefitGameService> _logger;
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPrimaryPlanRepository _planRepository;
        /// <summary>
        /// JSON property in a game's Configuration that maps payment labels to amounts, read by
        /// PayForGame.
        /// </summary>
        private const string PAYMENT_CONFIGURATION = "paymentConfiguration";
        private readonly IBlueIDsTicketsRepository _blueTicketsRepository;

        /// <summary>
        /// Resolves every collaborator through the provider's extension methods; the _config used
        /// in GetPlayerInformation is inherited from BaseService.
        /// </summary>
        public BenefitGameService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _benefitGameRepository = serviceProvider.GetBenefitGameRepository();
            _clientService = serviceProvider.GetClientService();
            _benefitRepository = serviceProvider.GetBenefitRepository();
            _benefitGamePaymentRepository = serviceProvider.GetBenefitGamePaymentRepository();
            _accountService = serviceProvider.GetArHuaweiService();
            _logger = serviceProvider.GetRequiredService<ILogger<BenefitGameService>>();
            _accountHuaweiService = serviceProvider.GetAccountHuaweiService();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _planRepository = serviceProvider.GetPrimaryPlanRepository();
            _blueTicketsRepository = serviceProvider.GetBlueIDsTicketsRepository();
        }

        /// <summary>
        /// Looks the game up by its benefit id, unlike Find in the other methods, which takes the
        /// game's own id; a missing game becomes a GameIsNotFound exception instead of null.
        /// </summary>
        public async Task<GameConfiguration> GetGameConfiguration(int benefitId)
        {
            GameConfiguration game = await _benefitGameRepository.GetGameConfiguration(benefitId);

            if (game == null) { throw new KSAException(KSAExceptionCode.WORBGames.GameIsNotFound); }

            return game;
        }

        /// <summary>
        /// Order matters: validation and price lookup throw before anything is stored, while charge
        /// failures are recorded rather than thrown. A caller therefore gets a response with a FAIL
        /// status, not an exception, when the account service fails.
        /// </summary>
        public async Task<PlayGameResponse> PayForGame(PlayGameRequest request, int gameId, int clientId)
        {
            _logger.LogTrace("Starting payment for WORB game.");

            GameConfiguration game = await _benefitGameRepository.Find(gameId);

            if (game == null) { throw new KSAException(KSAExceptionCode.WORBGames.GameIsNotFound); }

            BasicProfileData client = await _clientService.GetBasicProfileInfo(clientId);

            Benefit benefit = await _benefitRepository.GetByGame(gameId);

            ValidateBeforePayment(client, benefit);

            _logger.LogTrace("Validation for WORB game passed.");

            // Check if payment configuration exist & contains supplied label
            JToken conf = JToken.Parse(game.Configuration);
            // For a configuration of {"paymentConfiguration":{"spin":5}} and PaymentLabel "spin",
            // this yields 5. If the section or the label is missing, the null-conditional chain
            // yields null, which is rejected below.
            decimal? paymentAmount = conf[PAYMENT_CONFIGURATION]?[request.PaymentLabel]?.Value<decimal?>();

            if (paymentAmount == null) { throw new KSAException(KSAExceptionCode.WORBGames.InvalidPaymentConfiguration); }

            // The record is inserted before any money moves, so an attempt that fails still leaves
            // a row. Its Status is set and saved after the charge.
            GamePayment payment = await _benefitGamePaymentRepository.Add(CreateTransactionRecord(client, game.Id, paymentAmount.Value));

            _logger.LogTrace("Payment record for WORB game created. ID: {id}", payment.Id);

            AdjustmentDTO paymentResult = null;
            ClientAccountDetails accountDetails = null;

            // Any exception from the balance lookup or the adjustment lands in the catch. The
            // attempt is marked FAIL and its message is kept, capped by TrimMessage.
            try
            {
                accountDetails = await _accountService.GetClientAccountDetails(client.PhoneNumber, paymentAmount);
                _logger.LogTrace("Fetched account information from Huawei. Will proceed with payment...");

                paymentResult = await _accountService.MakeAdjustment(accountDetails, payment.Amount);

                _logger.LogTrace("Payment successfull on Huawei.");

                payment.Status = PaymentStatus.SUCCESS;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error during payment for WORB game: " + e.Message);
                payment.Status = PaymentStatus.FAIL;
                payment.Message = TrimMessage(e.Message ?? "");
            }
            // Runs on both success and failure, so the inserted record always gets its final
            // status persisted.
            await _benefitGamePaymentRepository.Update(payment);

            var paymentHistory = await _benefitGamePaymentRepository.GetGamePaymentHistory(client.Id, game.Id);

            // The balance shown falls back in order. First the post-charge NewAmount, then the
            // balance fetched before a failed adjustment, then 0 if even the lookup failed.
            return new PlayGameResponse(payment, paymentResult?.NewAmount ?? accountDetails?.TotalGigacoinsAmount ?? 0, paymentHistory);
        }

        /// <summary>
        /// Unlike PayForGame, which accepts only ACTIVE clients, this lets SUSPENDED clients see
        /// their information too.
        /// </summary>
        public async Task<PlayerInformationResponse> GetPlayerInformation(int clientId)
        {
            decimal? totalGigacoinsAmount = 0;

            // 1 Get client information from LOcal DB , Throw exception if is not active
            BasicProfileData client = await _clientService.GetBasicProfileInfo(clientId);

            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.Client_Not_Found);

            if (client.Status != ClientStatus.ACTIVE && client.Status != ClientStatus.SUSPENDED)
                throw new KSAException(KSAExceptionCode.Huawei.PartnerStatusIsInactive);

            // To Check Number is BLU or Not
            PurchasedOfferingDTO activeOffer = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(client.PhoneNumber.RemoveCountryCode());
            // Maps the purchased primary offering to a local plan. When no local plan matches, the
            // account balance from the account service is returned unchanged.
            PrimaryPlan primaryPlan = await _planRepository.Get(activeOffer.OfferingId);

            // 2 Get client account details from Huawei
            ClientAccountDetails accountDetails = await _accountService.GetClientAccountDetails(client.PhoneNumber);

            if (primaryPlan != null)
            {
                // Junior and blue plans get their coin balance from queryBlueGigaCoin, which
                // overwrites the total on accountDetails.
                if (primaryPlan.IsJuniorPlan || primaryPlan.IsBlue == true)
                {
                    QueryBalanceRequest request = new()
                    {
                        PhoneNumber = client.PhoneNumber
                    };

                    totalGigacoinsAmount = await _accountHuaweiService.queryBlueGigaCoin(request);
                    accountDetails.TotalGigacoinsAmount = totalGigacoinsAmount;
                }
            }
            // 3 Get history of client actions with worb games
            var gameHistory = await _benefitGamePaymentRepository.GetClientPaymentHistory(clientId);
            var blueTicketsList = await _blueTicketsRepository.GetByMsidnAndStatus(client.PhoneNumber, true);
            // True only when webook tickets are not disabled in config and the phone number has no
            // tickets stored with status true.
            bool isBlueId = _config.DisabledServices.IsWebookTicketsDisabled == false && blueTicketsList.Count() == 0;

            return new PlayerInformationResponse(client, accountDetails, gameHistory, isBlueId);
        }

        public async Task<BaseListResponse<BenefitGameGridView>> GetGridView(BenefitGameParameters parameters)
        {
            return new BaseListResponse<BenefitGameGridView>(await _benefitGameRepository.GetGridView(parameters));
        }

        /// <summary>
        /// Rejects a null body or a non-positive id before loading. It then overwrites the name and
        /// configuration and stamps the modifier and the UTC time.
        /// </summary>
        public async Task Update(BenefitGameDetailsView details, int userId)
        {
            if (details == null || details.Id <= 0)
                throw new KSAException(KSAExceptionCode.General.VALIDATION_ERROR);

            GameConfiguration game = await _benefitGameRepository.Find(details.Id);
            if (game == null) { throw new KSAException(KSAExceptionCode.WORBGames.GameIsNotFound); }


            // Update
            game.Configuration = details.Configuration;
            game.Name = details.Name;
            game.ModifiedBy = userId;
            game.ModifiedDate = DateTime.UtcNow;

            await _benefitGameRepository.Update(game);
        }

        public async Task Delete(int id)
        {
            // Passes a new entity carrying only the Id, so no read happens before the delete.
            await _benefitGameRepository.Delete(new GameConfiguration { Id = id });
        }

        public async Task<BenefitGameDetailsView> GetDetails(int id)
        {
            GameConfiguration game = await _benefitGameRepository.Find(id);

            if (game == null) { throw new KSAException(KSAExceptionCode.WORBGames.GameIsNotFound); }

            return new BenefitGameDetailsView(game);
        }

        public async Task<BenefitGameDetailsView> Add(AddGameConfigurationModel details, int userId)
        {
            // The JSON check runs before the record is built, so PayForGame's later JToken.Parse
            // sees valid JSON for games created here.
            if(!details.Configuration.IsValidJSON())
                throw new KSAException(KSAExceptionCode.WORBGames.InvalidJSON);

            GameConfiguration record = new GameConfiguration
            {
                AddedBy = userId,
                AddedDate = DateTime.UtcNow,
                Configuration = details.Configuration,
                Name = details.Name
            };

            var result = await _benefitGameRepository.Add(record);

            return new BenefitGameDetailsView(result);
        }

        public async Task<TorroRex.Entities.API.Models.Base.TotalsBase> GetGridTotals(BenefitGameParameters parameters)
        {
            // Uses the repository's generic totals query with the same grid filters, passing "Id"
            // as the column argument.
            return await _benefitGameRepository.GetTotals<BenefitGameParameters, TorroRex.Entities.API.Models.Base.TotalsBase>(parameters, "Id");
        }

        /// <summary>
        /// Keeps at most the first 1024 characters. A 1500-character message is cut to 1024, and a
        /// 40-character one is returned whole.
        /// </summary>
        private string TrimMessage(string message)
        {
            return message.Substring(0, message.Length > 1024 ? 1024 : message.Length);
        }


        /// <summary>
        /// Checks run in this order, so the first failing rule decides the exception code. A null
        /// EndDate means no expiry, and an EndDate equal to the current UTC time already counts as
        /// expired.
        /// </summary>
        private void ValidateBeforePayment(BasicProfileData client, Benefit benefit)
        {
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.Client_Not_Found);

            if (client.Status != ClientStatus.ACTIVE)
                throw new KSAException(KSAExceptionCode.WORBGames.ClientIsInactive);

            if (benefit == null)
                throw new KSAException(KSAExceptionCode.Benefit.BenefitNotFound);

            if (benefit.EndDate != null && benefit.EndDate <= DateTime.UtcNow)
                throw new KSAException(KSAExceptionCode.WORBGames.BenefitIsExpired);
        }

        /// <summary>
        /// Builds the pending payment from the client id, game id and configured amount; the status
        /// is set after the charge.
        /// </summary>
        private GamePayment CreateTransactionRecord(BasicProfileData client, int gameId, decimal paymentAmount)
        {
            return new GamePayment(client.Id, gameId, paymentAmount);
        }
    }
}
