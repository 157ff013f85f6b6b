/*
 * Contract for handing out new database connections that are already open.
 */
using System.Data.Common;
using System.Threading.Tasks;

namespace TorroRex.Repositories.Base.Contracts
{
    public interface IDbConnectionFactory
    {
        Task<DbConnection> CreateOpenConnection();
    }
}
