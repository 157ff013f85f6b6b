/*
 * A contract whose single call takes no arguments and asynchronously returns one transfer
 * denomination response.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.TransferDenominationModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface ITransferDenominationService
    {
        Task<TransferDenominationResponse> GetAll();
    }
}
