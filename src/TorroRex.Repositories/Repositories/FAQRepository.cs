/*
 * Reads FAQs for the admin grid with their tag names, filtered and paged, and also returns the
 * active FAQs for display. ViewFilter builds one WHERE clause and its parameters, which GetAll and
 * GetTotals both use so a page and its counts cover the same rows.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.FAQModels.Mobile;
using TorroRex.Entities.API.Models.RoamingTariffModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class FAQRepository : BaseRepository<FAQ>, IFAQRepository
    {
        public FAQRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        /// <summary>
        /// LEFT JOIN keeps FAQs with no tag, and their tag name columns come back null.
        /// </summary>
        private const string VIEW = "SELECT f.*, t.`NameEN` AS `TagNameEN`, t.`NameAR` AS `TagNameAR` FROM `FAQ` f LEFT JOIN `FAQTag` t ON t.`Id` = f.`FAQTagId`";

        public Task<IEnumerable<FAQView>> GetAll(FAQViewParameters parameters)
        {
            // Filter values stay in DynamicParameters and are never spliced into the SQL text.
            var (where, args) = ViewFilter(parameters);
            var sql = VIEW + where + " ORDER BY f.`Id`";
            // Null parameters or a PerPage of zero or less skip paging, so every matching row is
            // returned.
            if (parameters?.PerPage > 0)
            {
                args.Add("limit", parameters.PerPage);
                // Page is clamped to at least 1. For example, Page 3 with PerPage 10 gives offset
                // 20, and Page 0 is read as page 1, giving offset 0.
                args.Add("offset", (Math.Max(parameters.Page, 1) - 1) * parameters.PerPage);
                sql += " LIMIT @limit OFFSET @offset";
            }
            return _dataStore.Query<FAQView>(sql, args);
        }

        public Task<IEnumerable<FAQ>> GetAllActive()
        {
            // Status = 1 rows only, with a higher TopXIndicator first and Id as the tie break.
            return _dataStore.Query<FAQ>("SELECT * FROM `FAQ` WHERE `Status` = 1 ORDER BY `TopXIndicator` DESC, `Id`");
        }

        public async Task<TotalsBase> GetTotals(FAQViewParameters parameters)
        {
            var (where, args) = ViewFilter(parameters);
            // Uses the same join and WHERE as GetAll, so the count matches the unpaged listing.
            var count = await _dataStore.ExecuteScalar<int>("SELECT COUNT(*) FROM `FAQ` f LEFT JOIN `FAQTag` t ON t.`Id` = f.`FAQTagId`" + where, args);
            var perPage = parameters?.PerPage ?? 0;
            // Ceiling division: 25 rows at 10 per page gives (25 + 9) / 10 = 3 pages. Without
            // paging there is one page if any rows exist, and zero pages otherwise.
            return new TotalsBase { Count = count, PageCount = perPage > 0 ? (count + perPage - 1) / perPage : (count > 0 ? 1 : 0) };
        }

        /// <summary>
        /// Each filter that is given adds one condition and one parameter, and the conditions are
        /// joined with AND.
        /// </summary>
        private static (string, DynamicParameters) ViewFilter(FAQViewParameters parameters)
        {
            var conditions = new List<string>();
            var args = new DynamicParameters();
            if (!string.IsNullOrWhiteSpace(parameters?.Search))
            {
                conditions.Add("(f.`QuestionEN` LIKE @search OR f.`QuestionAR` LIKE @search OR f.`AnswerEN` LIKE @search OR f.`AnswerAR` LIKE @search)");
                // The search is wrapped in % for a substring match against both languages of the
                // question and answer. A % or _ typed by the user still acts as a LIKE wildcard.
                args.Add("search", $"%{parameters.Search}%");
            }
            if (parameters?.FAQTagId != null)
            {
                conditions.Add("f.`FAQTagId` = @tagId");
                args.Add("tagId", parameters.FAQTagId);
            }
            if (parameters?.Status != null)
            {
                conditions.Add("f.`Status` = @status");
                args.Add("status", parameters.Status);
            }
            // Returns an empty string when there is no filter, so callers can append it without
            // checks.
            return (conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions), args);
        }
    }
}
