/*
 * Runs an international mobile top-up flow against a remote HTTP API: number lookup, product
 * listing, transaction creation, and confirmation with charging and refund. Lookup,
 * GetAllProducts, CreateTransaction and ConfirmTansaction first check a disabled flag in the app
 * settings and throw if it is set. CreateTransaction checks the client's balance, posts an
 * asynchronous transaction and stores it under the client id. ConfirmTansaction later loads that
 * stored record, charges the client through the ITG service, posts a confirm request, refunds when
 * that fails or does not end confirmed, and saves the record. CheckTransactionStatus only reads
 * the stored status.
 */
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.DToneModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.ITGModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;

using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;



namespace TorroRex.Services.Services
{
    /// <summary>
    /// The settings object _appSettings, the logger and the HTTP helpers are inherited members,
    /// since this class does not declare them.
    /// </summary>
    public class InternationalTransferService : BaseDToneService, IInternationalTransferService
    {
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IInternatationalTransferRepository _internatationalTransferRepository;
        private readonly IITGService _iTGService;

        public InternationalTransferService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            // Each dependency is resolved once here through the service provider's helper methods.
            _accountHuaweiService = serviceProvider.GetAccountHuaweiService();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _internatationalTransferRepository = serviceProvider.GetInternationalTransferRepository();
            _iTGService = serviceProvider.GetITGService();
        }
        public async Task<LookupResponseDTO> Lookup(LookupRequestDTO lookupRequestDTO)
        {
            if (_appSettings.DisabledServices.IsInternationalTransferDisabled)
            {
                throw new KSAException(KSAExceptionCode.General.AllServicesAreDown);
            }
            var lookupRequest = new LookupRequest(lookupRequestDTO);
            // The API may return several candidates; entries not marked identified are dropped and
            // only the first identified one is used, so none identified leaves null.
            var lookupResponse = (await PostAsync<LookupRequest, List<LookupResponse>>("v1/lookup/mobile-number", lookupRequest)).Where(a=>a.identified).FirstOrDefault();
            if(lookupResponse == null)
            {
                throw new KSAException(KSAExceptionCode.DTone.LookUpMobileNumberNotFound);
            }
            return new LookupResponseDTO(lookupResponse);
        }
        public async Task<ProductResponseDto> GetAllProducts(ProductsRequest request)
        {
            if (_appSettings.DisabledServices.IsInternationalTransferDisabled)
            {
                throw new KSAException(KSAExceptionCode.General.AllServicesAreDown);
            }
            var parameters = SetParameters(request);
            var alProducts = new DToneProducts();
            // The product list comes from the returned result, while the paging totals below are
            // read from alProducts, the object passed into this call.
            var result = await GetDToneProducts<Dictionary<string, string>, DToneProducts>("v1/products", parameters, alProducts);
            List<InternationalBenefit> intBenefits = new List<InternationalBenefit>();
            foreach (var prd in result.Products)
            {
                intBenefits.Add(new InternationalBenefit(prd));
            }

            // Benefits are sorted by SenderPrice ascending, and ItemsPerPage counts what this page
            // actually returned; for example, a request for 20 per page whose last page holds 7
            // products reports 7.
            return new ProductResponseDto
            {
                InternationalBenefits = intBenefits.OrderBy(a => a.SenderPrice).ToList(),
                ItemsPerPage = intBenefits.Count,
                ItemsCount = alProducts.TotalItemsCount,
                PagesCount = alProducts.PagesCount
            };
        }
        /// <summary>
        /// Builds the query values for the products request; numbers are turned into strings and
        /// the tag is upper-cased, so a null Tag makes ToUpper throw.
        /// </summary>
        private Dictionary<string, string> SetParameters(ProductsRequest request)
        {
            return new Dictionary<string, string>
            {
                { "country_iso_code", request.CountryCode },
                { "operator_id", request.OperatorId.ToString() },
                { "page", request.Page.ToString() },
                { "per_page", request.PerPage.ToString() },
                { "tags", request.Tag.ToUpper() },
                { "type", _appSettings.DTone.Type }
            };
        }
        public async Task<TransactionResponseDto> CreateTransaction(CreateTransactionRequest request, int clientId, ServiceLanguage language)
        {
            if (_appSettings.DisabledServices.IsInternationalTransferDisabled)
            {
                throw new KSAException(KSAExceptionCode.General.AllServicesAreDown);
            }
            var msisdn = await _clientMsisdnRepository.Get(clientId);
            if (msisdn == null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientMsisdnNotFound);
            }
            var accountBalance = await _accountHuaweiService.QueryBalanceAndFreeUnit(msisdn.PhoneNumber, language);
            // An equal amount passes: a price of 50 against a balance of 50 proceeds, while 50.01
            // throws. No money is taken here; the charge happens in ConfirmTansaction.
            if (request.ProductPrice > accountBalance.AccountDetails.TotalAmount)
            {
                throw new KSAException(KSAExceptionCode.DTone.InsufficientSenderBalance);
            }
            var requestDto = request;
            // The generated operator reference travels with the request so this transaction can be
            // told apart on the remote side.
            var operatorTcn = await GenerateOperatorTCN();
            var createTransactionDto = new CreateTransactionDto(requestDto, operatorTcn);
            var response = await Post<CreateTransactionDto, TransactionResponse>("v1/async/transactions", createTransactionDto);
            var transactionResponse = new TransactionResponseDto(response);
            // The record is stored with the client id so that confirmation can check the caller
            // owns the transaction.
            var internationalTransfer = new InternationalTransfer(transactionResponse, clientId);
            await _internatationalTransferRepository.Add(internationalTransfer);
            return transactionResponse;
        }

        public async Task<ConfirmationTransactionDTO> ConfirmTansaction(long tansactionId, int clientId)
        {
            if (_appSettings.DisabledServices.IsInternationalTransferDisabled)
            {
                throw new KSAException(KSAExceptionCode.General.AllServicesAreDown);
            }
            // The transaction is loaded first, but a missing client number is reported before a
            // missing or foreign transaction.
            var transaction = await _internatationalTransferRepository.GetByTransactionId(tansactionId);
            var msisdn = await _clientMsisdnRepository.Get(clientId);
            if (msisdn == null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientIsNotFound);
            }
            if (transaction == null || transaction.ClientId != clientId)
            {
                throw new KSAException(KSAExceptionCode.DTone.DToneTransactionNotFound);
            }
            // Only a stored CONFIRMED status blocks the call; any other status goes on to a new
            // charge.
            if (transaction.Status == TransactionStatus.CONFIRMED)
            {
                throw new KSAException(KSAExceptionCode.DTone.DToneTransactionAlreadyConfirmed);
            }
            var chargeRequest = new ChargeRequest 
            { 
                msisdn = msisdn.PhoneNumber,
                fees = transaction.Price
            };
            //Charge
            await _iTGService.Charge(chargeRequest);
            // This change is held in memory and saved by the Update call at the end.
            transaction.ChargeStatus = ChargeStatus.Charged;
            // For transaction 123 the path becomes "v1/async/transactions/123/confirm".
            var requestMessageBuilder = new StringBuilder(string.Format("{0}/{1}/{2}", "v1/async/transactions", tansactionId, "confirm"));
            ConfirmationTransactionResponse response = null;
            try
            {
                response = await PostWithParameter<ConfirmationTransactionResponse>(requestMessageBuilder.ToString());
            }
            catch(Exception ex)
            {
                // On any failure of the confirm call, the charged amount is refunded against the
                // stored transaction id, and the original exception is rethrown.
                _logger.LogError(string.Format("Error on confirm Transaction = {0} ", transaction.TransactionId), ex.Message);
                //Refund if Any Error
                chargeRequest.TransactionId = transaction.TransactionId.ToString();
                await _iTGService.Refund(chargeRequest);
                transaction.ChargeStatus = ChargeStatus.Refunded;
                throw;
                
            }
            //The transaction is confirmed but not in status confirmed send refund
            if (response != null && response.status?.message != "CONFIRMED")
            {
                // Reached when the response's message is anything other than exactly CONFIRMED, or
                // when it has no status. The guard keeps a charge from being refunded twice.
                if(transaction.ChargeStatus != ChargeStatus.Refunded)
                {
                    chargeRequest.TransactionId = transaction.TransactionId.ToString();
                    await _iTGService.Refund(chargeRequest);
                    transaction.ChargeStatus = ChargeStatus.Refunded;
                }
            }
            // Only the text before the first hyphen is parsed, ignoring case, so "X-Y" is read as
            // "X". If parsing fails, the stored status stays as it was.
            if (Enum.TryParse(response.status?.message?.Split('-')[0], true, out TransactionStatus status))
                transaction.Status = status;
            // Saves both the charge status and any parsed transaction status in one update.
            await _internatationalTransferRepository.Update(transaction);
            return new ConfirmationTransactionDTO(response);
        }

        /// <summary>
        /// Reads only the stored record, with no disabled-service check, no client ownership check
        /// and no remote call.
        /// </summary>
        public async Task<TransactionStatus> CheckTransactionStatus(long tansactionId)
        {
            var transaction = await _internatationalTransferRepository.GetByTransactionId(tansactionId);
            if(transaction == null)
            {
                throw new KSAException(KSAExceptionCode.DTone.DToneTransactionNotFound);
            }
            return transaction.Status;
        }
    }
}
