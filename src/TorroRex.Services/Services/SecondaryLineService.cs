/*
 * Manages links between a primary client and other phone numbers (secondary lines): adding them,
 * listing them from both sides, editing them, choosing a default and soft-deleting them. Methods
 * that act for a primary client resolve it from primaryClientId and fall back to clientId. Methods
 * that change an existing line load it by id and check that the caller's side of it matches before
 * writing. Adding a line, and editing it to a new number, both go through ValidateSecondaryLine.
 * That method normalizes the request MSISDN in place, enforces the limits and asks the customer
 * service whether the number is active. All writes go through the repository's Add or Update, and
 * deletion only flags the row.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.SecondaryLineModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class SecondaryLineService : BaseService, ISecondaryLineService
    {
        private readonly ISecondaryLineRepository _secondaryLineRepository;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IIndividualService _individualService;
        /// <summary>
        /// The cap is used twice in ValidateSecondaryLine: for lines per primary client and for
        /// primary clients per secondary number. The checks compare with ==, so a tenth line is
        /// accepted when nine exist, and an eleventh is refused when ten exist.
        /// </summary>
        private const int MAX_SECONDARY_LINES = 10;

        public SecondaryLineService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            // Dependencies come from extension lookups on the service provider, which is also
            // passed to BaseService.
            _secondaryLineRepository = serviceProvider.GetSecondaryLineRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _customerHuaweiService = serviceProvider.GetCustomerHuaweiService();
            _individualService = serviceProvider.GetIndividualSematiService();
        }

        public async Task<SecondaryLineResponse> AddSecondaryLine(int? clientId, int? primaryClientId, SecondaryLineRequest request)
        {
            if (!clientId.HasValue && !primaryClientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.General.Unauthenticated);
            }

            // primaryClientId takes precedence when given; for example, clientId 5 with
            // primaryClientId 9 acts for client 9.
            int currentPrimaryClientId = primaryClientId.HasValue ? primaryClientId.Value : clientId.Value;

            ClientMsisdn primaryClientMsisdn = await _clientMsisdnRepository.Get(currentPrimaryClientId);

            if (primaryClientMsisdn == null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientNotFound);
            }
            // This must run before the lookup below, because it rewrites request.MSISDN without
            // the country code; it throws on limits, duplicates or an inactive number.
            await ValidateSecondaryLine(currentPrimaryClientId, request);

            // The number must already belong to a known client, and the new row records both
            // client ids and both ClientMsisdn ids.
            ClientMsisdn secondaryClientMsisdn = await _clientMsisdnRepository.GetByBrireroNumber(request.MSISDN.RemoveCountryCode());

            if (secondaryClientMsisdn == null)
            {
                throw new KSAException(KSAExceptionCode.Client.SecondaryLineClientNotFound);
            }

            SecondaryLine newSecondaryLine = await _secondaryLineRepository.Add(new SecondaryLine(request, currentPrimaryClientId, primaryClientMsisdn.Id, secondaryClientMsisdn.ClientId, secondaryClientMsisdn.Id));

            return new SecondaryLineResponse(newSecondaryLine);
        }

        public async Task<List<SecondaryLineResponse>> GetMySecondaryLines(int? clientId, int? primaryClientId)
        {
            if (!clientId.HasValue && !primaryClientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.General.Unauthenticated);
            }

            // Unlike the other methods, a primaryClientId of 0 is treated as absent here, so
            // clientId is used instead.
            int currentPrimaryClientId = primaryClientId.HasValue && primaryClientId != 0 ? primaryClientId.Value : clientId.Value;


            IEnumerable<SecondaryLine> secondaryLines = await _secondaryLineRepository.GetByPrimaryClient(currentPrimaryClientId);

            // The primary client's own number always comes first. It is marked default when none
            // of its secondary lines carries IsDefault, so SetSecondaryLineAsDefault with id 0
            // makes this entry the default.
            List<SecondaryLineResponse> response = new()
            {
                new SecondaryLineResponse
                {
                    MSISDN = (await _clientMsisdnRepository.Get(currentPrimaryClientId))?.PhoneNumber,
                    IsDefault = secondaryLines == null || !secondaryLines.Any() || !secondaryLines.Any(x=>x.IsDefault),
                    IsPrimary = true
                }
            };

            if (secondaryLines != null && secondaryLines.Any())
            {
                // Secondary lines follow, newest id first.
                response.AddRange(secondaryLines.Select(x => new SecondaryLineResponse(x)).OrderByDescending(x => x.Id).ToList());
            }

            return response;
        }

        public async Task<List<PrimaryLineResponse>> GetMyPrimaryLines(int? clientId)
        {
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.General.Unauthenticated);
            }

            List<PrimaryLineResponse> result = new();

            // This is the reverse view: rows where this client is the secondary side, with each
            // row's PrimaryClientId used to fetch the owner's number.
            IEnumerable<SecondaryLine> primaryLines = await _secondaryLineRepository.GetBySecondaryClient(clientId.Value);

            if (primaryLines == null || !primaryLines.Any()) return result;

            foreach (var primaryLine in primaryLines)
            {
                ClientMsisdn secondaryOwner = await _clientMsisdnRepository.Get(primaryLine.PrimaryClientId);
                result.Add(new PrimaryLineResponse(primaryLine.Id, secondaryOwner.PhoneNumber));
            }

            // Sorted by line id descending, matching the order of GetMySecondaryLines.
            return result.OrderByDescending(x => x.Id).ToList();
        }

        public async Task DeleteSecondaryLine(int? clientId, int? primaryClientId, int id)
        {
            if (!clientId.HasValue && !primaryClientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.General.Unauthenticated);
            }

            int currentPrimaryClientId = primaryClientId.HasValue ? primaryClientId.Value : clientId.Value;

            SecondaryLine secondaryLine = await _secondaryLineRepository.Find(id);

            if (secondaryLine == null)
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotFound);
            }

            // A line owned by another primary client raises the same not-found code as a missing
            // line.
            if (secondaryLine.PrimaryClientId == currentPrimaryClientId)
            {
                await SoftDelete(secondaryLine);
            }
            else
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotFound);
            }

        }

        public async Task DeleteMyLineFromSecondaryList(int? clientId, int id)
        {
            if (!clientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.General.Unauthenticated);
            }

            SecondaryLine secondaryLine = await _secondaryLineRepository.Find(id);

            if (secondaryLine == null)
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotFound);
            }

            // Lets the secondary side remove itself, so ownership is checked against
            // SecondaryClientId rather than PrimaryClientId.
            if (secondaryLine.SecondaryClientId == clientId.Value)
            {
                await SoftDelete(secondaryLine);
            }
            else
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotFound);
            }
        }

        public async Task SetSecondaryLineAsDefault(int? clientId, int id, int? primaryClientId = null)
        {
            if (!clientId.HasValue && !primaryClientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.General.Unauthenticated);
            }

            int currentPrimaryClientId = primaryClientId.HasValue ? primaryClientId.Value : clientId.Value;

            // Id 0 means no secondary line should be default; only the existing default is
            // cleared.
            if (id == 0)
            {
                await UnsetDefault(currentPrimaryClientId);
                return;
            }

            SecondaryLine secondaryLine = await _secondaryLineRepository.Find(id);

            if (secondaryLine == null)
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotFound);
            }

            if (secondaryLine.PrimaryClientId != currentPrimaryClientId)
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotOwned);
            }

            // The old default is cleared before this line is flagged, so the flag moves instead of
            // being added to a second line.
            await UnsetDefault(currentPrimaryClientId);

            secondaryLine.IsDefault = true;

            await _secondaryLineRepository.Update(secondaryLine);
        }

        /// <summary>
        /// Clears IsDefault on the first default line found for the primary client; if no line is
        /// default, nothing is written.
        /// </summary>
        private async Task UnsetDefault(int currentPrimaryClientId)
        {
            IEnumerable<SecondaryLine> lines = await _secondaryLineRepository.GetByPrimaryClient(currentPrimaryClientId);

            if (lines != null && lines.Any())
            {
                SecondaryLine defaultLine = lines.FirstOrDefault(x => x.IsDefault);

                if (defaultLine != null)
                {
                    defaultLine.IsDefault = false;
                    await _secondaryLineRepository.Update(defaultLine);
                }
            }
        }

        public async Task UpdateSecondaryLine(int? clientId, int? primaryClientId, int id, SecondaryLineRequest request)
        {
            if (!clientId.HasValue && !primaryClientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.General.Unauthenticated);
            }

            int currentPrimaryClientId = primaryClientId.HasValue ? primaryClientId.Value : clientId.Value;

            SecondaryLine secondaryLine = await _secondaryLineRepository.Find(id);

            if (secondaryLine == null)
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotFound);
            }

            if (secondaryLine.PrimaryClientId != currentPrimaryClientId)
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotOwned);
            }

            // Validation and the client lookup run only when the number changes, compared without
            // country codes, so a nickname-only edit skips them.
            if (request.MSISDN?.RemoveCountryCode() != secondaryLine.SecondaryMSISDN?.RemoveCountryCode())
            {
                // This line's id is passed so it is left out of the count and duplicate checks;
                // otherwise a client at the limit could not change an existing line.
                await ValidateSecondaryLine(currentPrimaryClientId, request, secondaryLine.Id);

                // request.MSISDN has already been stripped of its country code by the validation
                // call above.
                ClientMsisdn secondaryClientMsisdn = await _clientMsisdnRepository.GetByBrireroNumber(request.MSISDN);

                if (secondaryClientMsisdn == null)
                {
                    throw new KSAException(KSAExceptionCode.Client.SecondaryLineClientNotFound);
                }

                secondaryLine.SecondaryClientId = secondaryClientMsisdn.ClientId;
            }

            // Number and nickname are always written, while SecondaryClientId changes only in the
            // branch above.
            secondaryLine.SecondaryMSISDN = request.MSISDN;
            secondaryLine.NickName = request.NickName;

            await _secondaryLineRepository.Update(secondaryLine);
        }

        /// <summary>
        /// Entry point for new lines, where no existing line is excluded from the checks.
        /// </summary>
        public async Task ValidateSecondaryLine(int? primaryClientId, BaseSecondaryLineRequest request)
        {
            await ValidateSecondaryLine(primaryClientId, request, null);
        }

        private async Task ValidateSecondaryLine(int? primaryClientId, BaseSecondaryLineRequest request, int? existingLineId)
        {
            if (!primaryClientId.HasValue)
            {
                throw new KSAException(KSAExceptionCode.General.Unauthenticated);
            }

            // This mutates the caller's request, so later code in AddSecondaryLine and
            // UpdateSecondaryLine sees the normalized number.
            request.MSISDN = request.MSISDN.RemoveCountryCode();

            IEnumerable<SecondaryLine> currentSecondaryLines = await _secondaryLineRepository.GetByPrimaryClient(primaryClientId.Value);

            if (currentSecondaryLines != null && existingLineId.HasValue)
            {
                // Materialized with ToList so the Any, Count and Select calls below enumerate one
                // fixed set.
                currentSecondaryLines = currentSecondaryLines.Where(x => x.Id != existingLineId.Value).ToList();
            }

            if (currentSecondaryLines != null && currentSecondaryLines.Any())
            {
                if (currentSecondaryLines.Count() == MAX_SECONDARY_LINES)
                {
                    throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineMaxLimitReached);
                }

                // Stored numbers are normalized the same way before comparison, so forms with and
                // without the country code match.
                if (currentSecondaryLines.Select(x => x.SecondaryMSISDN.RemoveCountryCode()).Contains(request.MSISDN))
                {
                    throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineDuplicate);
                }
            }

            // Counts rows across all primary clients that already use this number as a secondary
            // line.
            IEnumerable<SecondaryLine> breakingLimitCase = await _secondaryLineRepository.GetBySecondaryMSISDN(request.MSISDN);

            if (breakingLimitCase != null && breakingLimitCase.Any() && breakingLimitCase.Count() == MAX_SECONDARY_LINES)
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineSecondaryMsisdnMaxLimitReached);
            }

            // The next two checks are skipped when the primary client has no ClientMsisdn record.
            ClientMsisdn primaryClientMsisdn = await _clientMsisdnRepository.Get(primaryClientId.Value);

            if (primaryClientMsisdn != null)
            {
                if (primaryClientMsisdn.PhoneNumber.RemoveCountryCode() == request.MSISDN)
                {
                    throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineSameAsPrimaryMSISDN);
                }

                // A primary line that the individual service classifies as prepaid cannot own
                // secondary lines.
                if (_individualService.GetMsisdnType(primaryClientMsisdn.PhoneNumber.RemoveCountryCode()) == IndividualServiceMsisdnType.Prepaid)
                {
                    throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineInvalidLine);
                }
            }

            // A null customer record passes, and any status other than 2 fails. The catch turns
            // every exception, including the KSAException thrown inside the try, into
            // SecondaryLineNotActive.
            try
            {
                CustomerInformationDTO customerInformation = await _customerHuaweiService.QueryCustomerInformation(request.MSISDN);
                if (customerInformation != null && customerInformation.Status != 2)
                {
                    throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotActive);
                }
            }
            catch (Exception)
            {
                throw new KSAException(KSAExceptionCode.SecondaryLine.SecondaryLineNotActive);
            }
        }

        /// <summary>
        /// Only flags the row and saves it, so the record stays in the repository.
        /// </summary>
        private async Task SoftDelete(SecondaryLine secondaryLine)
        {
            secondaryLine.IsDeleted = true;
            await _secondaryLineRepository.Update(secondaryLine);
        }

        /// <summary>
        /// Direct repository lookup, with no authentication or ownership check of its own.
        /// </summary>
        public async Task<SecondaryLine> GetByMsisdn(int primaryClientId, string msisdn)
        {
            return await _secondaryLineRepository.GetByMSISDN(primaryClientId, msisdn);
        }
    }
}
