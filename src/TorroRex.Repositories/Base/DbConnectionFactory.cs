/*
 * Opens MySQL connections from the configured default connection string, which is read once at
 * construction. Each call makes a new connection and returns it only after opening succeeds, so
 * the caller gets an open connection that it owns and must dispose.
 */
using System.Data.Common;
using System.Threading.Tasks;
using MySqlConnector;
using TorroRex.Common.Configuration;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Base
{
    public class DbConnectionFactory : IDbConnectionFactory
    {
        private readonly string _connectionString;

        public DbConnectionFactory(ConfigurationSettings settings)
        {
            _connectionString = settings.ConnectionStrings.DefaultConnection;
        }

        public async Task<DbConnection> CreateOpenConnection()
        {
            var connection = new MySqlConnection(_connectionString);
            await connection.OpenAsync();
            return connection;
        }
    }
}
