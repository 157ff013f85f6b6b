/*
 * Contract through which the repositories run parameterized SQL and get back row lists, a first
 * row or default, a scalar, or an affected-row count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Repositories.Base.Contracts
{
    public interface IDataStore
    {
        Task<IEnumerable<T>> Query<T>(string sql, object param = null);
        Task<T> QueryFirstOrDefault<T>(string sql, object param = null);
        Task<T> ExecuteScalar<T>(string sql, object param = null);
        Task<int> Execute(string sql, object param = null);
    }
}
