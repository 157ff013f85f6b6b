/*
 * Checks whether a mobile number belongs to a person ID, using verification results cached in the
 * database and the Semati mobile verification endpoint. The public MobileValidity decides from the
 * last stored result whether to return at once, throw, or call Semati again. Each fresh Semati
 * response is stored before it is checked, so later calls can decide from it. NumberVerification
 * builds the request, and SetMobileVerificationRequest normalises it before SendAsync posts it.
 * Two checks turn response codes into KSAException codes: Validate handles only codes the class
 * does not recognise, and ValidateInternally handles every code except a match.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.Semati.MobileVerification;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Semati
{
    public class MobileVerificationService : BaseSematiService, IMobileVerificationService
    {
        #region Fields

        /// <summary>
        /// Semati status codes stored in the database and compared against both cached and fresh
        /// responses.
        /// </summary>
        private const int MobileNumberMatched = 1200;
        private const int MobileNumberNotMatched = 1201;
        private const int InvalidRequestFormat = 709;
        private const int APIKeyIsWrong = 711;
        private const int InvalidNationality = 718;
        private const int InvalidIdType = 719;
        private const int InvalidOperatorTCN = 732;
        private const int PersonIsNotFound = 747;
        private const int ServiceIsNotAvailable = 715;
        private const int PersonIdIsNotValid = 702;
        private const int InvalidMobileNumber = 1202;

        /// <summary>
        /// Prepended to the mobile number after any existing country code is removed, so Semati
        /// always receives the number in one international form.
        /// </summary>
        private const string Country_Code = "966";

        /// <summary>
        /// Contains all eleven status code constants above. Validate lets any of these pass so
        /// ValidateInternally can map them after the result is saved.
        /// </summary>
        private static readonly List<int> AllHandeledResponses = new List<int>
        {
            APIKeyIsWrong,
            InvalidRequestFormat,
            MobileNumberNotMatched,
            MobileNumberMatched,
            InvalidNationality,
            InvalidIdType,
            InvalidOperatorTCN,
            PersonIsNotFound,
            ServiceIsNotAvailable,
            InvalidMobileNumber,
            PersonIdIsNotValid
        };

        /// <summary>
        /// If the cached result has one of these four codes, it does not block the user;
        /// MobileValidity calls Semati again instead.
        /// </summary>
        private static readonly List<int> ErrorNeedToCallSematiAgain
           = new List<int> {
                               ServiceIsNotAvailable,
                               InvalidOperatorTCN,
                               APIKeyIsWrong,
                               InvalidRequestFormat };

        private readonly IClientRepository _clientRepository;
        private readonly ILogger<MobileVerificationService> _logger;
        private readonly IMobileVerificationRepository _mobileVerificationRepository;

        #endregion Fields

        #region Ctor

        public MobileVerificationService(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            _clientRepository = serviceProvider.GetClientRepository();
            _logger = serviceProvider.GetRequiredService<ILogger<MobileVerificationService>>();
            _mobileVerificationRepository = serviceProvider.GetMobileVerificationRepository();
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Builds the request from the raw inputs, completes it through
        /// SetMobileVerificationRequest, and posts it. Only KSAException is caught; it is logged at
        /// trace level and rethrown with the same code and message and a false flag.
        /// </summary>
        private async Task<MobileVerificationResponse> NumberVerification(string phoneNumber, string nationalId)
        {
            var request = new MobileVerificationRequest
            {
                MobileNumber = phoneNumber,
                PersonId = nationalId,
            };

            // This runs outside the try, so an invalid national ID prefix throws its KSAException
            // directly rather than being rewrapped below.
            await SetMobileVerificationRequest(request);

            try
            {
                return await SendAsync<MobileVerificationRequest, MobileVerificationResponse>(HttpMethod.Post, "api/mobile/verify", request);
            }
            catch (KSAException ex)
            {
                _logger.LogTrace("Error while calling mobile verification from Semati {ex} ", JsonConvert.SerializeObject(ex));
                throw new KSAException(ex.Code, ex.Message, false);
            }
        }

        private async Task SetMobileVerificationRequest(MobileVerificationRequest request)
        {
            // For example, if RemoveCountryCode yields "501234567", the next line makes it
            // "966501234567".
            request.MobileNumber = request.MobileNumber.RemoveCountryCode();

            request.MobileNumber = (Country_Code + request.MobileNumber).ToString();

            // The first digit of the person ID sets PersonIdType: '1' gives 1, '2' gives 2, and
            // any other leading character is rejected.
            if (request.PersonId.StartsWith('1'))
                request.PersonIdType = 1;
            else if (request.PersonId.StartsWith('2'))
                request.PersonIdType = 2;
            else
            {
                _logger.LogTrace("User is not Citizen or Resident.");
                throw new KSAException(KSAExceptionCode.Semati.InvalidNationalId);
            }

            // Set last, after the number and ID type pass their checks, so no TCN is generated for
            // a request that will be rejected.
            request.OperatorTCN = await GenerateOperatorTCN();
        }

        public async Task<MobileVerificationDTO> MobileValidity(string phoneNumber, string nationalId)
        {
            // Inputs are checked before any database or Semati access; the national ID must be
            // exactly 10 characters.
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                throw new KSAException(KSAExceptionCode.Semati.InvalidMobileNumber);
            }
            if (string.IsNullOrWhiteSpace(nationalId) || nationalId.Length != 10)
            {
                throw new KSAException(KSAExceptionCode.Semati.InvalidNationalId);
            }

            //check in database
            var dbResponse = await _mobileVerificationRepository.GetNumberVerification(phoneNumber.RemoveCountryCode(), nationalId);

            MobileVerificationResponse response;

            // check the response of the endpoint and it is not expired.
            if (dbResponse != null)
            {
                if (dbResponse.StatusCode == MobileNumberMatched)
                {
                    return new MobileVerificationDTO
                    {
                        IsMatched = true
                    };
                }

                if (ErrorNeedToCallSematiAgain.Contains(dbResponse.StatusCode.Value))
                {
                    //Call Semati
                    response = await NumberVerification(phoneNumber, nationalId);
                }
                else if (dbResponse.AddedDate < DateTime.UtcNow.AddMonths(_appSettings.Semati.LastVerification)
                       && dbResponse.StatusCode.Value == MobileNumberNotMatched)
                {
                    response = await NumberVerification(phoneNumber, nationalId);
                }
                else
                {
                    // Any other cached result is treated as a standing mismatch and throws without
                    // contacting Semati.
                    throw new KSAException(KSAExceptionCode.Semati.MobileVerificationSematiError_1201);
                }
            }
            else
            {
                // Call Semati
                response = await NumberVerification(phoneNumber, nationalId);
            }

            // Every fresh Semati response is stored, failures included, before ValidateInternally
            // can throw. The next lookup therefore sees this code and can choose a retry or
            // refusal from it. The phone number is stored without the country code to match the
            // lookup key above.
            var dbTable = new Entities.Database.Models.MobileVerification
            {
                AddedDate = DateTime.UtcNow,
                NationalId = nationalId,
                PhoneNumber = phoneNumber.RemoveCountryCode(),
                StatusCode = response.Code,
                StatusMessage = response.Message,
                TransactionId = response.TCN,
            };
            await _mobileVerificationRepository.Add(dbTable);

            ValidateInternally(response.Code, response.Message);
            return new MobileVerificationDTO(response);
        }

        /// <summary>
        /// Does nothing for a match. Every other code is logged and mapped to a specific
        /// KSAException. Unknown codes and ServiceIsNotAvailable depend on the maintenance-mode
        /// setting.
        /// </summary>
        private void ValidateInternally(int responseCode, string message)
        {
            if (responseCode != MobileNumberMatched)
            {
                _logger.LogError("Unsuccessfull Validate Internally Mobile Verification service response. Code : {Code} Message: {message}", responseCode, message);

                switch (responseCode)
                {
                    case MobileNumberNotMatched:
                        throw new KSAException(KSAExceptionCode.Semati.MobileVerificationSematiError_1201);

                    case InvalidRequestFormat:
                        throw new KSAException(KSAExceptionCode.Semati.InvalidRequestFormat);

                    case APIKeyIsWrong:
                        throw new KSAException(KSAExceptionCode.Semati.APIKeyIsWrong);

                    case InvalidNationality:
                        throw new KSAException(KSAExceptionCode.Semati.NationalityIsInvalidForCompany_360022);

                    case InvalidIdType:
                        throw new KSAException(KSAExceptionCode.Semati.InvalidIdType);

                    case InvalidOperatorTCN:
                        throw new KSAException(KSAExceptionCode.Semati.InvalidOperatorTCN);

                    case PersonIsNotFound:
                        throw new KSAException(KSAExceptionCode.Semati.PersonIsNotFound);

                    case ServiceIsNotAvailable:
                        // With maintenance mode enabled, a different exception code is thrown for
                        // the same unavailable-service response.
                        if (!_appSettings.General.EnableMaintenaceModeForActivation)
                            throw new KSAException(KSAExceptionCode.Semati.ServiceIsNotAvailable);
                        else
                            throw new KSAException(KSAExceptionCode.Semati.ServiceIsNotAvailable_360029);

                    case PersonIdIsNotValid:
                        throw new KSAException(KSAExceptionCode.Semati.InvalidNationalId);

                    case InvalidMobileNumber:
                        throw new KSAException(KSAExceptionCode.Semati.InvalidMobileNumber);

                    default:
                        if (!_appSettings.General.EnableMaintenaceModeForActivation)
                            throw new KSAException(KSAExceptionCode.Semati.APIErrorResponse_360004);
                        else
                            throw new KSAException(KSAExceptionCode.Semati.UnableToFinishTheActivitity_360031);
                }
            }
        }

        /// <summary>
        /// Throws only for codes outside AllHandeledResponses, choosing 360031 in maintenance mode
        /// and 360004 otherwise. Known codes return without throwing, so they reach MobileValidity,
        /// where they are stored and then mapped by ValidateInternally.
        /// </summary>
        public override void Validate(int responseCode, string message)
        {
            if (!AllHandeledResponses.Contains(responseCode))
            {
                // unhandeled error and should not retry again without being invistigated.
                _logger.LogError("Unsuccessfull Mobile Verification service response. Code : {Code} Message: {message}", responseCode, message);
                if (_appSettings.General.EnableMaintenaceModeForActivation)
                    throw new KSAException(KSAExceptionCode.Semati.UnableToFinishTheActivitity_360031);
                else
                    throw new KSAException(KSAExceptionCode.Semati.APIErrorResponse_360004);
            }
        }

        /// <summary>
        /// Resolves the client's stored phone number and NationalityId and runs the same checks as
        /// the string overload. A null ID and an unknown client are rejected with their own
        /// exception codes.
        /// </summary>
        public async Task<MobileVerificationDTO> MobileValidity(int? clientId)
        {
            if (clientId == null)
                throw new KSAException(KSAExceptionCode.General.Invalid_Request);

            var client = await _clientRepository.Get(clientId.Value);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.NotFound);

            return await MobileValidity(client.PhoneNumber, client.NationalityId);
        }
        #endregion Methods
    }
}
