/*
 * Stores e-contracts and gives each one a ContractId on insert if it has none. It can look a
 * contract up by its associated order or by ContractId, and it records which host wrote it. Add
 * must run before UpdateEContractServerIP, since the update matches on the Id the entity carries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using System;
using System.Linq;
using System.Net;

namespace TorroRex.Repositories.Repositories
{
    public class EContractRepository : BaseRepository<EContract>, IEContractRepository
    {
        public EContractRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // A contract gets its public number when it is stored.
        public override Task<EContract> Add(EContract entity)
        {
            // A ContractId the caller has already set is kept, so only empty ones are generated.
            if (string.IsNullOrEmpty(entity.ContractId))
            {
                // Six date digits (yyMMdd, in UTC) followed by the first ten hex digits of a new
                // GUID in upper case, so the id is sixteen characters.
                entity.ContractId = DateTime.UtcNow.ToString("yyMMdd") + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
            }
            return base.Add(entity);
        }

        public Task<EContract> GetByOrderId(int orderId)
        {
            // Matches AssociatedOrderId, and the highest Id wins when an order has several
            // contracts.
            return _dataStore.QueryFirstOrDefault<EContract>("SELECT * FROM `EContract` WHERE `AssociatedOrderId` = @orderId ORDER BY `Id` DESC LIMIT 1", new { orderId });
        }

        public Task<EContract> GetByContractId(string contractId)
        {
            return _dataStore.QueryFirstOrDefault<EContract>("SELECT * FROM `EContract` WHERE `ContractId` = @contractId LIMIT 1", new { contractId });
        }

        // Keeps the address of the server that writes the contract's PDF, where it is downloaded from later.
        public Task UpdateEContractServerIP(EContract contract)
        {
            // Takes the first address the local host name resolves to, and the null-conditional
            // leaves ServerIP null if there is none.
            contract.ServerIP = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault()?.ToString();
            // Changes only ServerIP, and sets it on the passed entity as well as in the row.
            return _dataStore.Execute("UPDATE `EContract` SET `ServerIP` = @ServerIP WHERE `Id` = @Id", new { contract.ServerIP, contract.Id });
        }
    }
}
