/*
 * Lists refund requests and records approval decisions on them. GetAll checks the caller's stored
 * claims to decide whether only valid requests are fetched. GetTotals passes the same filter type
 * to the repository for counts. UpdateStatus loads one request, sets the approval flag with a
 * modification time and user, and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.RefundRequestModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace TorroRex.Services.Services
{
    public class RefundRequestService : BaseService, IRefundRequestService
    {
        private readonly IRefundRequestRepository _refundRequestRepository;
        private readonly IUserClaimRepository _userClaimRepository;
        public RefundRequestService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _refundRequestRepository = serviceProvider.GetRefundRequestRepository();
            _userClaimRepository = serviceProvider.GetUserClaimRepository();
        }

        /// <summary>
        /// userId must have a value, because userId.Value is read for the claim lookup and throws
        /// InvalidOperationException when it is null.
        /// </summary>
        public async Task<IEnumerable<RefundRequestResponse>> GetAll(RefundRequestParameters parameters, int? userId)
        {
            _Logger.LogTrace("Get Refund Requests with filter parameters: {req}", JsonConvert.SerializeObject(parameters));

            // Stays null unless the caller holds the CaseManagement claim, in which case the
            // repository is asked for valid requests only.
            bool? getValidOnly = null;
            var claims = await _userClaimRepository.Get(userId.Value, true);

            if(claims.Any(x => x.ClaimType == AdminClaimType.CaseManagement))
            {
                getValidOnly = true;
            }

            var refunds = await _refundRequestRepository.GetAll(parameters, getValidOnly);

            return refunds.Select(x => new RefundRequestResponse(x));
        }

        public async Task<TotalsBase> GetTotals(RefundRequestParameters parameters)
        {
            return await _refundRequestRepository.GetTotals<RefundRequestParameters, TotalsBase>(parameters, "Id");
        }

        public async Task UpdateStatus(int id, bool isApproved, int? userId)
        {
            _Logger.LogTrace($"Updating @isApproved of Refund Ticket: {id} with value: {isApproved}");

            var refundRequest = await _refundRequestRepository.Find(id);

            // Throws RefundRequest01 when no request has the given id, so nothing is written.
            if(refundRequest == null)
            {
                throw new KSAException(KSAExceptionCode.RefundRequest.RefundRequest01);
            }

            // Only IsApproved and the modification stamps change; the other fields of the loaded
            // request are saved as they were read.
            refundRequest.IsApproved = isApproved;
            refundRequest.ModifiedDate = DateTime.UtcNow;
            // A null userId is stored as 0.
            refundRequest.ModifiedBy = userId.GetValueOrDefault();

            await _refundRequestRepository.Update(refundRequest);

            _Logger.LogTrace("Successfully updated Refund Ticket: {ref}", JsonConvert.SerializeObject(refundRequest));
        }
    }
}
