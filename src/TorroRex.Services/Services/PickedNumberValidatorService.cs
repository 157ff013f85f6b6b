/*
 * Confirms that a phone number was earlier picked by the given client for the given tier before an
 * order goes ahead. It loads the stored pick log and checks its hash against the client id, client
 * GUID, number and tier name. A missing log and a mismatch both throw the same not-verified error.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class PickedNumberValidatorService : BaseService, IPickedNumberValidatorService
    {
        private readonly IPickedMsisdnLogRepository _pickedMsisdnLogRepository;
        private readonly ILogger<PickedNumberValidatorService> _logger;

        public PickedNumberValidatorService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _pickedMsisdnLogRepository = serviceProvider.GetPickedMsisdnLogRepository();
            _logger = serviceProvider.GetRequiredService<ILogger<PickedNumberValidatorService>>();
        }

        /// <summary>
        /// Returns normally only when the hash matches and the stored tier equals the requested
        /// one. The tier is hashed by its enum name, so renaming an enum member would stop matching
        /// logs written before the rename.
        /// </summary>
        public async Task Validate(string msisdn, int clientId, Guid clientGuid, NumberTiers numberTier)
        {
            var log = await _pickedMsisdnLogRepository.GetPickedByMsisdnAndClientId(msisdn, clientId);

            if (log == null)
            {
                throw new KSAException(KSAExceptionCode.Order__MSISDN_Has_Not_Been_Verified);
            }

            if (EncryptionHelper.ComparePickedNumberData(log.HashValue, clientId, clientGuid, msisdn, numberTier.ToString()) &&
                log.NumberTier == numberTier)
            {
                return;
            }

            // A mismatch uses the same exception code as a missing log, so callers cannot tell the
            // two cases apart.
            _logger.LogError($"Incorrect hash or number tier entered for MSISDN: {msisdn}, Client: {clientId}. Tier entered: {numberTier}");
            throw new KSAException(KSAExceptionCode.Order__MSISDN_Has_Not_Been_Verified);
        }
    }
}
