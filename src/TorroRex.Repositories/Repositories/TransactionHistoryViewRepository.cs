/*
 * Queries invoice rows from TransactionHistory for one client, as a paged list and as totals. Both
 * build their conditions through Where, so the list and its count always apply the same client,
 * date and search filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    // The client's invoices: the rows of TransactionHistory, searched by number or amount within a date range.
    public class TransactionHistoryViewRepository : BaseRepository<TransactionHistoryView>, ITransactionHistoryViewRepository
    {
        public TransactionHistoryViewRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// Here clientId is passed separately from parameters, whereas GetTotals takes it from
        /// parameters.ClientId.
        /// </summary>
        public Task<IEnumerable<TransactionHistoryView>> GetAll(InvoiceHistoryParameters parameters, int clientId)
        {
            var (where, args) = Where(parameters, clientId);
            // Newest invoice first, with Id breaking ties between equal dates so the page order
            // stays stable.
            var sql = "SELECT * FROM `TransactionHistory`" + where + " ORDER BY `InvoiceDate` DESC, `Id` DESC";
            // A PerPage of 0 or less returns everything. A Page below 1 counts as page 1, so Page
            // 4 with PerPage 15 gives offset 45.
            if (parameters.PerPage > 0)
            {
                args.Add("limit", parameters.PerPage);
                args.Add("offset", (Math.Max(parameters.Page, 1) - 1) * parameters.PerPage);
                sql += " LIMIT @limit OFFSET @offset";
            }
            return _dataStore.Query<TransactionHistoryView>(sql, args);
        }

        /// <summary>
        /// Overrides the base totals and ignores countColumn. The parameters must be
        /// InvoiceHistoryParameters, or history is null and Where throws. A missing ClientId
        /// becomes 0.
        /// </summary>
        public override async Task<TTotals> GetTotals<TParameters, TTotals>(TParameters parameters, string countColumn)
        {
            var history = parameters as InvoiceHistoryParameters;
            var (where, args) = Where(history, history.ClientId ?? 0);
            var count = await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `TransactionHistory`" + where, args);
            var perPage = parameters.PerPage;
            // Page count rounds up, so 12 invoices at 5 per page give (12 + 4) / 5 = 3 pages; with
            // no paging, any rows make one page.
            return new TTotals
            {
                Count = count,
                PageCount = perPage > 0 ? (count + perPage - 1) / perPage : (count > 0 ? 1 : 0)
            };
        }

        private static (string, DynamicParameters) Where(InvoiceHistoryParameters parameters, int clientId)
        {
            // Names added to args must match the placeholders appended to where.
            var args = new DynamicParameters();
            args.Add("clientId", clientId);
            var where = " WHERE `ClientId` = @clientId";
            // FromDate is inclusive and ToDate is exclusive, so an invoice dated exactly at ToDate
            // is left out.
            if (parameters.FromDate != null)
            {
                args.Add("fromDate", parameters.FromDate);
                where += " AND `InvoiceDate` >= @fromDate";
            }
            if (parameters.ToDate != null)
            {
                args.Add("toDate", parameters.ToDate);
                where += " AND `InvoiceDate` < @toDate";
            }
            // The search text is matched inside InvoiceNumber, while the amount compared is
            // parameters.TotalAmountWithVat, a field separate from the search text, and it is
            // applied only when search text is present.
            if (!string.IsNullOrWhiteSpace(parameters.Search))
            {
                args.Add("search", "%" + parameters.Search + "%");
                args.Add("amount", parameters.TotalAmountWithVat);
                where += " AND (`InvoiceNumber` LIKE @search OR `TotalAmountWithVat` = @amount)";
            }
            return (where, args);
        }
    }
}
