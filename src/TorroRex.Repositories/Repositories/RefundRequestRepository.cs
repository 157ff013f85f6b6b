/*
 * Lists refund requests newest first, from the base Filter, an optional validity condition and
 * optional paging.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class RefundRequestRepository : BaseRepository<RefundRequest>, IRefundRequestRepository
    {
        public RefundRequestRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<IEnumerable<RefundRequest>> GetAll(RefundRequestParameters parameters, bool? getValidOnly)
        {
            // The WHERE fragment can be empty, which is why the validity clause below chooses
            // between starting with WHERE and appending AND.
            var (where, args) = Filter(parameters);
            // Only true applies the filter; null and false both list valid and invalid requests.
            if (getValidOnly == true)
            {
                where += (where == "" ? " WHERE " : " AND ") + "`IsValid` = 1";
            }
            var sql = $"SELECT * FROM `RefundRequest`{where} ORDER BY `Id` DESC";
            // The null-conditional makes the test false when parameters is null, so no paging is
            // added. A Page below 1 counts as page 1, and Page 3 with PerPage 20 gives offset 40.
            if (parameters?.PerPage > 0)
            {
                args.Add("limit", parameters.PerPage);
                args.Add("offset", (Math.Max(parameters.Page, 1) - 1) * parameters.PerPage);
                sql += " LIMIT @limit OFFSET @offset";
            }
            return _dataStore.Query<RefundRequest>(sql, args);
        }
    }
}
