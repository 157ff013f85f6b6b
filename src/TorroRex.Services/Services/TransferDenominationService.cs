/*
 * Returns the balance transfer denominations together with the BalanceTransfer configuration. The
 * list is cached in memory under one fixed key, so the repository is queried only when that entry
 * is missing or has expired. Cached entities are sorted ascending by Denomination and mapped to
 * DTOs on each call.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.TransferDenominationModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class TransferDenominationService : BaseService, ITransferDenominationService
    {
        private readonly ITransferDenominationRepository _transferDenominationRepository;
        /// <summary>
        /// GetAll takes no parameters, so this single key holds the whole list.
        /// </summary>
        private const string TRANSFER_DENOMINATION_KEY = "TransferDenomination:get-all#";

        #region Constructor

        public TransferDenominationService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _transferDenominationRepository = serviceProvider.GetTransferDenominationRepository();
        }

        #endregion

        #region Public Methods

        public async Task<TransferDenominationResponse> GetAll()
        {
            var cacheKey = TRANSFER_DENOMINATION_KEY;

            var TransferDenominations = await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                // Both lifetimes come from configuration in days. With absolute 7 and sliding 1,
                // the entry is dropped after one day without reads, or after seven days in any
                // case.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_config.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_config.General.cachingSlidingExpirationDays));

                return await _transferDenominationRepository.GetAll();
            });

            // A null or empty repository result is cached like any other. Until it expires,
            // callers get a response with a null list rather than an empty one.
            if (TransferDenominations == null || !TransferDenominations.Any())
            {
                return new TransferDenominationResponse(_config.BalanceTransfer, null);
            }

            // Sorting and mapping are deferred and run when the response's sequence is enumerated.
            var serviceModel = TransferDenominations.OrderBy(d => d.Denomination).Select(d => new TransferDenominationDTO(d));
            
            return new TransferDenominationResponse(_config.BalanceTransfer, serviceModel);
        }
        #endregion
    }
}
