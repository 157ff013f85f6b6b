/*
 * Reads the phone lines linked to clients in ClientMsisdn. Where a client or number has several
 * rows, single-row lookups take the lowest Id, so the first stored row counts as the client's main
 * line.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ClientMsisdnRepository : BaseRepository<ClientMsisdn>, IClientMsisdnRepository
    {
        public ClientMsisdnRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<ClientMsisdn> Get(int clientId)
        {
            return _dataStore.QueryFirstOrDefault<ClientMsisdn>("SELECT * FROM `ClientMsisdn` WHERE `ClientId` = @clientId ORDER BY `Id` LIMIT 1", new { clientId });
        }

        public Task<ClientMsisdn> Get(int clientId, string phoneNumber)
        {
            return _dataStore.QueryFirstOrDefault<ClientMsisdn>("SELECT * FROM `ClientMsisdn` WHERE `ClientId` = @clientId AND `PhoneNumber` = @phoneNumber ORDER BY `Id` LIMIT 1", new { clientId, phoneNumber });
        }

        public Task<Client> GetClientByPhoneNumber(string phoneNumber)
        {
            // Joins from the line to its client. If the number is linked to several clients, the
            // client on the lowest-Id link is returned.
            return _dataStore.QueryFirstOrDefault<Client>("SELECT c.* FROM `Client` c JOIN `ClientMsisdn` m ON m.`ClientId` = c.`Id` WHERE m.`PhoneNumber` = @phoneNumber ORDER BY m.`Id` LIMIT 1", new { phoneNumber });
        }

        public Task<IEnumerable<ClientMsisdn>> GetAllClientMsisdns(int clientId)
        {
            return _dataStore.Query<ClientMsisdn>("SELECT * FROM `ClientMsisdn` WHERE `ClientId` = @clientId ORDER BY `Id`", new { clientId });
        }

        public Task<ClientMsisdn> GetByBrireroNumber(string phoneNumber)
        {
            // Searches all clients' lines, unlike Get, and returns the first row stored for the
            // number.
            return _dataStore.QueryFirstOrDefault<ClientMsisdn>("SELECT * FROM `ClientMsisdn` WHERE `PhoneNumber` = @phoneNumber ORDER BY `Id` LIMIT 1", new { phoneNumber });
        }

        public Task<ClientMsisdn> GetClientByReferralCode(string referralCode)
        {
            // Despite the method name, this returns the ClientMsisdn row holding the code, not a
            // Client. Callers read ClientId from it.
            return _dataStore.QueryFirstOrDefault<ClientMsisdn>("SELECT * FROM `ClientMsisdn` WHERE `referralcode` = @referralCode ORDER BY `Id` LIMIT 1", new { referralCode });
        }
    }
}
