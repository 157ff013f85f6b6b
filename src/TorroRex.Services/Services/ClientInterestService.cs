/*
 * Reads a client's interests and reconciles them against a requested set. GetClientInterests turns
 * the repository's interest view into the mobile model for the given language.
 * UpdateClientInterests loads the stored rows and converts the request into rows for the same
 * client. It finds what to add and what to delete with ClientInterestEqualityComparer, then writes
 * both inside one unit of work that is either committed or rolled back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Comparers;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class ClientInterestService : BaseService, IClientInterestService
    {
        /// <summary>
        /// Used only for reads; writes in UpdateClientInterests go through the unit of work's own
        /// repository so they share its transaction.
        /// </summary>
        private readonly IClientInterestRepository _clientInterestRepository;

        public ClientInterestService(IServiceProvider services) : base(services)
        {
            _clientInterestRepository = services.GetClientInterestRepository();
        }

        public async Task<ClientInterestsMobile> GetClientInterests(int clientId, ServiceLanguage serviceLanguage)
        {
            var clientInterestsView = await _clientInterestRepository.GetClientInterestsView(clientId);

            return ClientInterestsMobile.FromInterestList(clientInterestsView, serviceLanguage);
        }

        public async Task<ClientInterestsMobile> UpdateClientInterests(int clientId, ClientInterestsMobile clientInterests)
        {
            var clientCurrentInterests = await _clientInterestRepository.GetClientsInterests(clientId);
            // Each converted row is stamped with clientId, so the comparer can match it against
            // stored rows for that client.
            var requestedClientInterests = ClientInterest.FromMobileClientInterests(clientInterests.Interests, clientId);

            // requestedClientInterests contains new item, not in clientCurrentInterests
            var addedInterests = requestedClientInterests.Except(clientCurrentInterests, new ClientInterestEqualityComparer());
            // clientCurrentInterests contains item no longer in requestedClientInterests
            var deletedInterests = clientCurrentInterests.Except(requestedClientInterests, new ClientInterestEqualityComparer());
            // Except is deferred, so both differences are computed only when Delete and AddMany
            // enumerate them. For example, stored {A,B} and requested {B,C} give added {C} and
            // deleted {A}, and B is left untouched.
            using (var transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;
                // The transaction must begin before either write is issued, or the writes would
                // not be covered by Commit or Rollback.
                uow.Begin();

                try
                {
                    var delete = uow.ClientInterestRepository.Delete(deletedInterests);
                    var add = uow.ClientInterestRepository.AddMany(addedInterests);
                    // The delete and the insert run concurrently. If either one faults, WhenAll
                    // rethrows and the catch rolls back both.
                    await Task.WhenAll(delete, add);
                    uow.Commit();
                    // Returns the request model as given, not a reread of the stored state.
                    return clientInterests;
                } catch (Exception)
                {
                    uow.Rollback();
                    // A bare throw rethrows the original exception with its stack after the
                    // rollback.
                    throw;
                }
            }
        }
    }
}
