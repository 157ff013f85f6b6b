using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Repositories.Base.Contracts
{
    public interface IBaseRepository<T> where T : class
    {
        Task<T> Find(int id);
        Task<IEnumerable<T>> GetAll();
        Task<IEnumerable<T>> GetAll<TParameters>(TParameters parameters) where TParameters : WebParameters;
        Task<TTotals> GetTotals<TParameters, TTotals>(TParameters parameters, string countColumn) where TParameters : WebParameters where TTotals : TotalsBase, new();
        Task<T> Add(T entity);
        Task<T> Add(T entity, int? userId);
        Task Update(T entity, int? userId);
        Task AddMany(IEnumerable<T> entities);
        Task Update(T entity);
        Task Delete(T entity);
    }
}
