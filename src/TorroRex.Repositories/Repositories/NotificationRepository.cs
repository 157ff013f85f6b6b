/*
 * Gives Notification rows the base repository's data access over the injected data store and adds
 * no queries of its own.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class NotificationRepository : BaseRepository<Notification>, INotificationRepository
    {
        public NotificationRepository(IDataStore dataStore) : base(dataStore)
        {
        }
    }
}
