/*
 * Declares client queries and updates on top of the base repository. Lookups go by phone number,
 * id, email, reset token or nationality id. It also has status and flag updates, info and profile
 * projections, and admin grid and report views.
 */
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IClientRepository : IBaseRepository<Client>
    {
        Task<Client> GetByPhoneNumber(string phoneNumber);
        Task<Client> Get(int id);

        Task<Client> GetClientByEmail(string email);

        Task UpdateInterestsFlag(int clientId, bool interestsSelected);

        Task<Client> GetByEmail(string email, bool includeCommunicationEmail);

        Task<Client> GetByResetToken(string resetToken);

        Task<Client> GetByNationality(string nationalityId, int clientId);

        /// <summary>
        /// Takes only a nationality id and returns a list; GetByNationality takes a client id as
        /// well and returns one client.
        /// </summary>
        Task<IEnumerable<Client>> ActiveAccountsByNationalId(string nationalityId);

        Task<IEnumerable<Client>> GetClientsWithoutNID();

        Task UpdateStatus(int clientId, ClientStatus status);

        Task<ClientInfo> GetClientInfo(int clientId);

        Task<ClientProfileInfo> GetClientProfileInfo(int clientId);

        Task<IEnumerable<ClientGridView>> GetGridView(ClientParameters parameters);

        /// <summary>
        /// A generic report query. TParameters must derive from WebParameters, and countColumn is
        /// passed as a column name string.
        /// </summary>
        Task<TotalsBase<TView>> GetTotalsViewReport<TParameters, TView>(TParameters parameters, string countColumn) where TParameters : WebParameters;

        /// <summary>
        /// Takes an expression tree rather than a compiled delegate, so the implementation can
        /// inspect the predicate. Returns one Client.
        /// </summary>
        Task<Client> FindWhere(Expression<Func<Client, bool>> predicate);

        /// <summary>
        /// Has the same signature as UpdateStatus but is a separate member, named for the MNP case.
        /// </summary>
        Task UpdateStatusAfterMNP(int clientId, ClientStatus status);
    }
}
