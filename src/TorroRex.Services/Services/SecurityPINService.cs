/*
 * Stores and checks a client's security PIN. SetPIN hashes the PIN with the client's Guid and
 * keeps an encrypted copy of the PIN's tail as a hint. ValidatePIN compares a submitted PIN
 * against that hash and counts failures; once the count reaches the configured limit, it locks the
 * record for a configured number of minutes. The guest overload finds the client from a phone
 * number and hands off to the client overload, so both paths share one lockout. The lockout state
 * (IsLocked, RetryCount, LastLockDate) lives on the SecurityPIN record and is saved after every
 * check.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.SecurityPINModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Extensions;


namespace TorroRex.Services.Services
{
    public class SecurityPINService : BaseService, ISecurityPINService
    {
        private readonly ISecurityPINRepository _securityPINRepository;
        private readonly IPasswordService _passwordService;
        private readonly IClientRepository _clientRepository;
        private readonly ILogger<SecurityPINService> _logger;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IEncryptionService _encryptionService;
        public SecurityPINService(IServiceProvider services) : base(services)
        {
            _securityPINRepository = services.GetSecurityPINRepository();
            _passwordService = services.GetPasswordService();
            _clientRepository = services.GetClientRepository();
            _logger = services.GetRequiredService<ILogger<SecurityPINService>>();
            _clientMsisdnRepository = services.GetClientMsisdnRepository();
            _encryptionService = services.GetEncryptionService();
        }

        /// <summary>
        /// Sets the PIN for a client with the provided client ID. If the client does not exist, throws a KSAException.
        /// </summary>
        /// <param name="request">Security PIN request model containing the new pin value</param>
        /// <param name="clientId">client ID of the pin owner</param>
        public async Task SetPIN(SecurityPINRequestModel request, int clientId)
        {
            // Checking if the client exists
            Client client = await _clientRepository.Find(clientId);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.NotFound);


            // Hash the pin and encrypt its last digits before storing them
            string hashedPIN = _passwordService.HashPassword(request.PIN, client.Guid);
            // Substring(4) keeps everything from index 4 onward, so "123456" gives "56". A PIN
            // shorter than four characters throws ArgumentOutOfRangeException before the try
            // block, so that error is not turned into OperationFailed.
            string lastTwoDigits = _encryptionService.Encrypt(request.PIN.Substring(4));


            // Getting PIN record, or creating one if one doesn't exist
            SecurityPIN pinRecord;
            pinRecord = await _securityPINRepository.GetByClientId(clientId);

            // Only the repository writes are wrapped here; any exception from them is logged and
            // replaced by OperationFailed, and the original exception is not passed on.
            try
            {
                if (pinRecord == null)
                {
                    // A client with no record gets a new one, and the return skips the update path
                    // below.
                    pinRecord = new SecurityPIN(clientId, hashedPIN, lastTwoDigits);
                    await _securityPINRepository.Add(pinRecord);
                    return;
                }

                // An existing record keeps its identity and lockout fields; only the hash, the
                // hint and the UTC modified time change.
                pinRecord.PIN = hashedPIN;
                pinRecord.LastTwoDigits = lastTwoDigits;
                pinRecord.ModifiedDate = DateTime.UtcNow;
                await _securityPINRepository.Update(pinRecord);
            } catch
            {
                _logger.LogError($"Something went wrong while trying to change PIN for client with ID: {clientId}");
                throw new KSAException(KSAExceptionCode.SecurityPIN.OperationFailed);

            }
        }

        /// <summary>
        /// Returns normally only when the PIN matches, and every failure throws. The order matters:
        /// an expired lock is cleared first, an active lock is rejected next, and only then is the
        /// PIN compared.
        /// </summary>
        public async Task ValidatePIN(SecurityPINRequestModel request, int clientId, ServiceLanguage language)
        {
            // Get client
            Client client = await _clientRepository.Find(clientId);
            if (client == null)
                throw new KSAException(KSAExceptionCode.Client.NotFound);

            // Get client's existing PIN
            SecurityPIN clientExistingPIN = await _securityPINRepository.GetByClientId(clientId);

            // client does not have a PIN
            if (clientExistingPIN == null)
                throw new KSAException(KSAExceptionCode.SecurityPIN.NotFound);

            // Cutoff for lock expiry. With a 30-minute duration at 12:00 the cutoff is 11:30, so a
            // lock set at 11:20 is lifted and one set at 11:45 still holds.
            DateTime pastMinutes = DateTime.UtcNow.AddMinutes(-_config.SecurityPINLockout.LockoutDurationInMinutes);

            // check from existing PIN record to unclock if time exceeded
            if (clientExistingPIN.IsLocked)
            {
                // Reads LastLockDate.Value, so a locked record with no lock date throws
                // InvalidOperationException here.
                if(clientExistingPIN.LastLockDate.Value <= pastMinutes)
                {
                    // Unlocking also clears RetryCount, so the client gets the full number of
                    // attempts again.
                    clientExistingPIN.IsLocked = false;
                    clientExistingPIN.RetryCount = 0;
                    await _securityPINRepository.Update(clientExistingPIN);
                }
            }

            // Apply lockout
            if (clientExistingPIN.IsLocked)
            {
                // A record still locked at this point always has a lock newer than the cutoff. It
                // is rejected without checking the PIN and without touching the retry count.
                if (clientExistingPIN.LastLockDate.Value > pastMinutes)
                    ThrowLockoutError(language);
                
            }

            // Validate PIN
            if(!_passwordService.ValidatePassword(request.PIN, client.Guid, clientExistingPIN.PIN))
            {
                // increment retry
                clientExistingPIN.RetryCount++;

                // check retry
                if (clientExistingPIN.RetryCount == _config.SecurityPINLockout.LockoutTrialCount)
                {
                    // activate lockout
                    clientExistingPIN.IsLocked = true;
                    // The lock time starts the window that the cutoff measures. With a limit of 3,
                    // the third wrong PIN raises the count to 3 and locks the record.
                    clientExistingPIN.LastLockDate = DateTime.UtcNow;
                    // The lock is saved before the throw so it survives the failed request.
                    await _securityPINRepository.Update(clientExistingPIN);

                    // ThrowLockoutError always throws, so the lockout error replaces InvalidPIN on
                    // the attempt that triggers the lock.
                    ThrowLockoutError(language);

                }
                else
                {
                    // update count
                    await _securityPINRepository.Update(clientExistingPIN);

                    // Below the limit, the raised count is saved first and then InvalidPIN is
                    // thrown.
                    throw new KSAException(KSAExceptionCode.SecurityPIN.InvalidPIN);

                }

            }
            else
            {
                // reset count
                clientExistingPIN.RetryCount = 0;
                // A correct PIN clears earlier failures, so they do not add up across successful
                // logins.
                await _securityPINRepository.Update(clientExistingPIN);

            }

        }

        /// <summary>
        /// Looks up the phone number with its country code removed, then builds a client request
        /// and reuses the client overload, so guest attempts count against the same record's
        /// lockout.
        /// </summary>
        public async Task ValidatePIN(GuestSecurityPINRequest request, ServiceLanguage language)
        {
            ClientMsisdn clientMSISDN = await _clientMsisdnRepository.GetByBrireroNumber(request.MSISDN.RemoveCountryCode());
            if (clientMSISDN == null)
                throw new KSAException(KSAExceptionCode.Client.MSISDNNotExist);


            SecurityPINRequestModel model = new SecurityPINRequestModel
            {
                MSISDN  = request.MSISDN,
                PIN     = request.PIN
            };

            await ValidatePIN(model, clientMSISDN.ClientId, language);

        }

        /// <summary>
        /// Returns null when the client has no PIN record; otherwise it returns the decrypted hint.
        /// </summary>
        public async Task<SecurityPINHintResponseDTO> GetLastTwoDigits(int clientId)
        {
            SecurityPIN clientPIN = await _securityPINRepository.GetByClientId(clientId);
            if (clientPIN == null)
                return null;

            return new SecurityPINHintResponseDTO(_encryptionService.Decrypt(clientPIN.LastTwoDigits));
        }

        /// <summary>
        /// Decrypts a hint the caller supplies. Null or empty input returns null without calling
        /// Decrypt. There is no await, so the task completes synchronously.
        /// </summary>
        public async Task<SecurityPINHintResponseDTO> DecryptLastTwoDigits(string lastTwoDigits)
        {
            if (string.IsNullOrEmpty(lastTwoDigits))
            {
                return null;
            }
            
            return new SecurityPINHintResponseDTO(_encryptionService.Decrypt(lastTwoDigits));
        }

        /// <summary>
        /// Always throws LockedOut. Only ServiceLanguage.English gets the English text, and every
        /// other language gets the Arabic one; both messages include the configured duration.
        /// </summary>
        public void ThrowLockoutError(ServiceLanguage language)
        {
            string errorEn = $"You've exceeded the limit of Security PIN verification attempts, please try again after {_config.SecurityPINLockout.LockoutDurationInMinutes} minutes.";
            string errorAr = $"لقد تجاوزت حد محاولات التحقق من رمز الأمان الشخصي، يرجى المحاولة مرة أخرى بعد {_config.SecurityPINLockout.LockoutDurationInMinutes} دقيقة.";
            throw new KSAException(KSAExceptionCode.SecurityPIN.LockedOut, language == ServiceLanguage.English ? errorEn : errorAr, true);
        }

    }
}
