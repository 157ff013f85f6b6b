using Dapper;
using System.Linq.Expressions;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using TorroRex.Common.Extensions;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class ClientRepository : BaseRepository<Client>, IClientRepository
    {
        public ClientRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        // Any form of the number ("+9665…", "05…", "5…") finds the client.
        public Task<Client> GetByPhoneNumber(string phoneNumber)
        {
            return _dataStore.QueryFirstOrDefault<Client>("SELECT * FROM `Client` WHERE `PhoneNumber` = @phoneNumber ORDER BY `Id` DESC LIMIT 1", new { phoneNumber = phoneNumber.RemoveCountryCode() });
        }

        public Task<Client> Get(int id)
        {
            return Find(id);
        }

        // The first client matching a predicate made of equalities joined by &&, e.g. x => x.Id == id.
        public Task<Client> FindWhere(Expression<Func<Client, bool>> predicate)
        {
            var conditions = new List<string>();
            var args = new DynamicParameters();
            Collect(predicate.Body, conditions, args);
            return _dataStore.QueryFirstOrDefault<Client>($"SELECT * FROM `Client` WHERE {string.Join(" AND ", conditions)} ORDER BY `Id` LIMIT 1", args);
        }

        private static void Collect(Expression expression, List<string> conditions, DynamicParameters args)
        {
            if (expression is BinaryExpression and && and.NodeType == ExpressionType.AndAlso)
            {
                Collect(and.Left, conditions, args);
                Collect(and.Right, conditions, args);
                return;
            }
            if (expression is BinaryExpression equal && equal.NodeType == ExpressionType.Equal)
            {
                var (member, value) = StripConvert(equal.Left) is MemberExpression m && m.Expression is ParameterExpression ? (m, equal.Right) : ((MemberExpression)StripConvert(equal.Right), equal.Left);
                var name = "p" + conditions.Count;
                conditions.Add($"`{member.Member.Name}` = @{name}");
                args.Add(name, Expression.Lambda(value).Compile().DynamicInvoke());
                return;
            }
            throw new NotSupportedException($"Unsupported condition: {expression}");
        }

        private static Expression StripConvert(Expression expression)
        {
            return expression is UnaryExpression unary && unary.NodeType == ExpressionType.Convert ? unary.Operand : expression;
        }
    }
}
