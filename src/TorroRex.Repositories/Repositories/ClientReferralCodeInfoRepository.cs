using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ClientReferralCodeInfoRepository : BaseRepository<ClientReferralCodeInfo>, IClientReferralCodeInfoRepository
    {
        public ClientReferralCodeInfoRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}
