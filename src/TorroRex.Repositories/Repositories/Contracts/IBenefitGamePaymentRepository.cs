/*
 * Adds two GamePayment history queries to the base repository: one for a client and a game, and
 * one across the client's payments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IBenefitGamePaymentRepository : IBaseRepository<GamePayment>
    {
        Task<IEnumerable<GamePayment>> GetGamePaymentHistory(int clientId, int gameId);
        Task<IEnumerable<GamePayment>> GetClientPaymentHistory(int clientId);
    }
}
