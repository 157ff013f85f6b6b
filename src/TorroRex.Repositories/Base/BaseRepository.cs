/*
 * Generic Dapper CRUD that uses MySQL syntax, with backtick-quoted names and LAST_INSERT_ID. The
 * entity's columns are found once by reflection and drive every statement: inserts and updates
 * skip Id, Parameters binds one value per column, and filters, sorting and counts accept only
 * names found among the columns. The Add and Update overloads that take a user id stamp the audit
 * columns and then run the plain versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dapper;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Base
{
    // Plain CRUD over the table named after the entity; its columns are the entity's simple properties, its key is Id.
    public abstract class BaseRepository<T> : IBaseRepository<T> where T : class
    {
        protected readonly IDataStore _dataStore;
        /// <summary>
        /// The table is named by the bare class name, with no namespace or plural; for example,
        /// User maps to `User`.
        /// </summary>
        protected readonly string _table = typeof(T).Name;
        /// <summary>
        /// Built once per closed generic type. It keeps readable and writable properties of simple
        /// types, and when two names differ only in case it keeps the first one listed, so no
        /// column is emitted twice.
        /// </summary>
        protected static readonly PropertyInfo[] _columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && IsColumnType(p.PropertyType))
            .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToArray();

        protected BaseRepository(IDataStore dataStore)
        {
            _dataStore = dataStore;
        }

        /// <summary>
        /// Nullable wrappers are unwrapped first, so int? and DateTime? count as columns, while
        /// classes, collections and arrays other than byte[] do not.
        /// </summary>
        private static bool IsColumnType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(Guid) || type == typeof(byte[]);
        }

        /// <summary>
        /// Every column except Id, which the database assigns on insert and which picks the row on
        /// update and delete.
        /// </summary>
        private static IEnumerable<string> Editable => _columns.Select(c => c.Name).Where(c => c != "Id");

        public virtual Task<T> Find(int id)
        {
            return _dataStore.QueryFirstOrDefault<T>($"SELECT * FROM `{_table}` WHERE `Id` = @id", new { id });
        }

        /// <summary>
        /// Goes through Find, so overriding Find also changes Get unless Get is overridden too.
        /// </summary>
        public virtual Task<T> Get(int id)
        {
            return Find(id);
        }

        public virtual Task<IEnumerable<T>> GetAll()
        {
            return _dataStore.Query<T>($"SELECT * FROM `{_table}`");
        }

        public virtual Task<IEnumerable<T>> GetAll<TParameters>(TParameters parameters) where TParameters : WebParameters
        {
            var (where, args) = Filter(parameters);
            var sql = $"SELECT * FROM `{_table}`{where}";
            // Sorting applies only when the name matches a column, ignoring case. The matched
            // property's own name goes into the SQL, and an unknown name means no ORDER BY; any
            // SortDir other than DESC, in any case, sorts ascending.
            var sort = _columns.FirstOrDefault(c => string.Equals(c.Name, parameters?.Sort, StringComparison.OrdinalIgnoreCase));
            if (sort != null)
            {
                sql += $" ORDER BY `{sort.Name}` {(string.Equals(parameters.SortDir, "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC")}";
            }
            // A PerPage that is absent, zero or negative returns every matching row.
            if (parameters?.PerPage > 0)
            {
                args.Add("limit", parameters.PerPage);
                // Pages start at 1, and smaller values count as 1; for example, Page 3 with
                // PerPage 20 gives offset 40, and Page 0 gives offset 0.
                args.Add("offset", (Math.Max(parameters.Page, 1) - 1) * parameters.PerPage);
                sql += " LIMIT @limit OFFSET @offset";
            }
            return _dataStore.Query<T>(sql, args);
        }

        public virtual async Task<TTotals> GetTotals<TParameters, TTotals>(TParameters parameters, string countColumn) where TParameters : WebParameters where TTotals : TotalsBase, new()
        {
            // countColumn must name a column, ignoring case, or First throws
            // InvalidOperationException.
            var column = _columns.First(c => string.Equals(c.Name, countColumn, StringComparison.OrdinalIgnoreCase)).Name;
            var (where, args) = Filter(parameters);
            // Uses the same filter as GetAll but ignores sorting and paging, and repeated values
            // count once.
            var count = await _dataStore.ExecuteScalar<int>($"SELECT COUNT(DISTINCT `{column}`) FROM `{_table}`{where}", args);
            // The page count rounds up: 45 rows at 20 per page gives (45 + 19) / 20 = 3. Without
            // paging it is 1 when there are any rows and 0 when there are none.
            var perPage = parameters?.PerPage ?? 0;
            return new TTotals
            {
                Count = count,
                PageCount = perPage > 0 ? (count + perPage - 1) / perPage : (count > 0 ? 1 : 0)
            };
        }

        // Search matches any text column; a parameter that names a column and has a value filters on it.
        protected (string Where, DynamicParameters Args) Filter<TParameters>(TParameters parameters) where TParameters : WebParameters
        {
            var conditions = new List<string>();
            var args = new DynamicParameters();
            // A null parameter object gives no WHERE clause and an empty parameter set.
            if (parameters == null)
            {
                return ("", args);
            }
            if (!string.IsNullOrWhiteSpace(parameters.Search))
            {
                // Only string columns are searched, each against the same @search value. They are
                // joined by OR and wrapped in parentheses so they combine correctly with the AND
                // filters.
                var text = _columns.Where(c => c.PropertyType == typeof(string)).Select(c => $"`{c.Name}` LIKE @search");
                conditions.Add($"({string.Join(" OR ", text)})");
                args.Add("search", $"%{parameters.Search}%");
            }
            // Properties declared on WebParameters itself are skipped; those added by subclasses
            // are candidates for equality filters.
            foreach (var property in parameters.GetType().GetProperties().Where(p => p.DeclaringType != typeof(WebParameters)))
            {
                var column = _columns.FirstOrDefault(c => string.Equals(c.Name, property.Name, StringComparison.OrdinalIgnoreCase));
                var value = property.GetValue(parameters);
                // A property with no matching column, or with a null value, adds nothing. A
                // non-nullable property such as an int is never null, so it always filters, even
                // at 0; for example, Status = Active adds `Status` = @p_Status.
                if (column != null && value != null)
                {
                    conditions.Add($"`{column.Name}` = @p_{column.Name}");
                    args.Add($"p_{column.Name}", value);
                }
            }
            return (conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions), args);
        }

        public virtual async Task<T> Add(T entity)
        {
            var columns = Editable.ToList();
            // Inserts the row and reads the new key in one batch; the entity's own Id is not sent.
            var sql = $"INSERT INTO `{_table}` ({string.Join(", ", columns.Select(c => $"`{c}`"))}) VALUES ({string.Join(", ", columns.Select(c => "@" + c))}); SELECT LAST_INSERT_ID();";
            var id = await _dataStore.ExecuteScalar<long>(sql, Parameters(entity));
            // Writes the generated key back by converting the long to the Id type; a key above
            // int.MaxValue for an int Id throws OverflowException, and an entity with no Id
            // property is returned unchanged.
            typeof(T).GetProperty("Id")?.SetValue(entity, Convert.ChangeType(id, typeof(T).GetProperty("Id").PropertyType));
            return entity;
        }

        // Records who added the entity and when, where it has those columns.
        public virtual Task<T> Add(T entity, int? userId)
        {
            Stamp(entity, "AddedBy", "AddedDate", userId);
            return Add(entity);
        }

        private static void Stamp(T entity, string byColumn, string dateColumn, int? userId)
        {
            typeof(T).GetProperty(byColumn)?.SetValue(entity, userId);
            typeof(T).GetProperty(dateColumn)?.SetValue(entity, DateTime.UtcNow);
        }

        /// <summary>
        /// Inserts one entity at a time, in order, so each one gets its Id; if one fails, the
        /// inserts before it are not undone by this method.
        /// </summary>
        public virtual async Task AddMany(IEnumerable<T> entities)
        {
            foreach (var entity in entities)
            {
                await Add(entity);
            }
        }

        public virtual Task Update(T entity)
        {
            // Writes every column except Id, so the audit columns are overwritten with whatever
            // the entity currently holds.
            return UpdateColumns(entity, Editable);
        }

        // An update keeps who added the record and when.
        public virtual Task Update(T entity, int? userId)
        {
            // Stamping must come first, because Parameters reads the entity's values when the
            // statement is built.
            Stamp(entity, "ModifiedBy", "ModifiedDate", userId);
            return UpdateColumns(entity, Editable.Where(c => c != "AddedBy" && c != "AddedDate"));
        }

        private Task UpdateColumns(T entity, IEnumerable<string> columns)
        {
            // All columns, Id included, are bound even when the SET list names only some of them;
            // if no row has that Id, the table is left unchanged.
            return _dataStore.Execute($"UPDATE `{_table}` SET {string.Join(", ", columns.Select(c => $"`{c}` = @{c}"))} WHERE `Id` = @Id", Parameters(entity));
        }

        // One parameter per column (an entity may carry two spellings of one column).
        protected static DynamicParameters Parameters(T entity)
        {
            var parameters = new DynamicParameters();
            foreach (var column in _columns)
            {
                parameters.Add(column.Name, column.GetValue(entity));
            }
            return parameters;
        }

        public virtual Task Delete(T entity)
        {
            return _dataStore.Execute($"DELETE FROM `{_table}` WHERE `Id` = @Id", Parameters(entity));
        }
    }
}
