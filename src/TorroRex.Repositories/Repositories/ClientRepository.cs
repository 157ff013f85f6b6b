/*
 * Client account queries. Most methods run one SQL statement against the Client table, some joined
 * to its lines, orders and PINs. Grid and report methods reuse the base GetAll and GetTotals and
 * map each client to a ClientGridView. FindWhere turns a small lambda into a WHERE clause, which
 * Collect and StripConvert build recursively: one placeholder per equality, plus matching values.
 */
using Dapper;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ClientModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums;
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
            // The number is normalized by RemoveCountryCode before matching. If several clients
            // share it, the newest Id wins.
            return _dataStore.QueryFirstOrDefault<Client>("SELECT * FROM `Client` WHERE `PhoneNumber` = @phoneNumber ORDER BY `Id` DESC LIMIT 1", new { phoneNumber = phoneNumber.RemoveCountryCode() });
        }

        public Task<Client> Get(int id)
        {
            // Delegates to the base Find by primary key.
            return Find(id);
        }

        public Task<Client> GetClientByEmail(string email)
        {
            return _dataStore.QueryFirstOrDefault<Client>("SELECT * FROM `Client` WHERE `Email` = @email ORDER BY `Id` DESC LIMIT 1", new { email });
        }

        public Task UpdateInterestsFlag(int clientId, bool interestsSelected)
        {
            return _dataStore.Execute("UPDATE `Client` SET `InterestsSelected` = @interestsSelected WHERE `Id` = @clientId", new { clientId, interestsSelected });
        }

        public Task<Client> GetByEmail(string email, bool includeCommunicationEmail)
        {
            // The ORDER BY puts a main-email match first, then the lowest Id. For example, if
            // client 3 has x as its CommunicationEmail and client 7 has x as its Email, client 7
            // is returned. With includeCommunicationEmail false, only Email is searched.
            return _dataStore.QueryFirstOrDefault<Client>("SELECT * FROM `Client` WHERE `Email` = @email OR (@includeCommunicationEmail AND `CommunicationEmail` = @email) ORDER BY `Email` = @email DESC, `Id` LIMIT 1", new { email, includeCommunicationEmail });
        }

        public Task<Client> GetByResetToken(string resetToken)
        {
            return _dataStore.QueryFirstOrDefault<Client>("SELECT * FROM `Client` WHERE `PasswordResetToken` = @resetToken LIMIT 1", new { resetToken });
        }

        public Task<Client> GetByNationality(string nationalityId, int clientId)
        {
            // Returns the client only when both the Id and the NationalityId match, otherwise
            // null.
            return _dataStore.QueryFirstOrDefault<Client>("SELECT * FROM `Client` WHERE `NationalityId` = @nationalityId AND `Id` = @clientId", new { nationalityId, clientId });
        }

        public Task<IEnumerable<Client>> ActiveAccountsByNationalId(string nationalityId)
        {
            // Only clients whose Status equals ClientStatus.Active are listed.
            return _dataStore.Query<Client>("SELECT * FROM `Client` WHERE `NationalityId` = @nationalityId AND `Status` = @active", new { nationalityId, active = ClientStatus.Active });
        }

        public Task<IEnumerable<Client>> GetClientsWithoutNID()
        {
            // Both NULL and the empty string count as having no national ID.
            return _dataStore.Query<Client>("SELECT * FROM `Client` WHERE `NationalityId` IS NULL OR `NationalityId` = ''");
        }

        public Task UpdateStatus(int clientId, ClientStatus status)
        {
            return _dataStore.Execute("UPDATE `Client` SET `Status` = @status WHERE `Id` = @clientId", new { clientId, status });
        }

        // The client with the number of its line (the first in ClientMsisdn, else the one on the client).
        public Task<ClientInfo> GetClientInfo(int clientId)
        {
            // With no matching client, the result is null.
            return _dataStore.QueryFirstOrDefault<ClientInfo>("SELECT c.`Id`, c.`FirstName`, c.`LastName`, c.`Email`, c.`CommunicationEmail`, c.`Status`, COALESCE((SELECT m.`PhoneNumber` FROM `ClientMsisdn` m WHERE m.`ClientId` = c.`Id` ORDER BY m.`Id` LIMIT 1), c.`PhoneNumber`) AS `ActivePhoneNumber` FROM `Client` c WHERE c.`Id` = @clientId", new { clientId });
        }

        // The client with its line, the line's SIM type, the SIM type of its latest order and its security PIN's last digits.
        public Task<ClientProfileInfo> GetClientProfileInfo(int clientId)
        {
            // NULLIF turns a stored Nationality of 0 into null. The LEFT JOIN to the client's
            // lowest-Id line keeps clients without any line, with null phone and SIM fields. Order
            // and PIN subqueries take the row with the highest Id.
            return _dataStore.QueryFirstOrDefault<ClientProfileInfo>("SELECT c.`Id`, c.`FirstName`, c.`LastName`, c.`FirstNameAR`, c.`LastNameAR`, c.`Email`, c.`CommunicationEmail`, NULLIF(c.`Nationality`, 0) AS `Nationality`, c.`NationalityId`, c.`Status`, m.`PhoneNumber` AS `RdbPhoneNumber`, m.`SimType` AS `ClientMsisdnSimType`, (SELECT o.`SimType` FROM `OtoOrder` o WHERE o.`ClientId` = c.`Id` ORDER BY o.`Id` DESC LIMIT 1) AS `LatestSIMOrder`, (SELECT p.`LastTwoDigits` FROM `SecurityPIN` p WHERE p.`ClientId` = c.`Id` ORDER BY p.`Id` DESC LIMIT 1) AS `SecurityPINLastTwoDigits` FROM `Client` c LEFT JOIN `ClientMsisdn` m ON m.`Id` = (SELECT MIN(x.`Id`) FROM `ClientMsisdn` x WHERE x.`ClientId` = c.`Id`) WHERE c.`Id` = @clientId", new { clientId });
        }

        public async Task<IEnumerable<ClientGridView>> GetGridView(ClientParameters parameters)
        {
            // ToList runs the projection once, so the result is no longer tied to the query.
            return (await GetAll(parameters)).Select(GridRow).ToList();
        }

        /// <summary>
        /// Runs two queries with the same parameters: totals first, then the full data, which
        /// replaces totals.Data.
        /// </summary>
        public async Task<TotalsBase<TView>> GetTotalsViewReport<TParameters, TView>(TParameters parameters, string countColumn) where TParameters : WebParameters
        {
            var totals = await GetTotals<TParameters, TotalsBase<TView>>(parameters, countColumn);
            // The double cast only succeeds when TView is ClientGridView or a type it derives from
            // or implements. Any other TView throws InvalidCastException.
            totals.Data = (await GetAll(parameters)).Select(c => (TView)(object)GridRow(c)).ToList();
            return totals;
        }

        private static ClientGridView GridRow(Client client)
        {
            return new ClientGridView
            {
                Id = client.Id,
                FirstName = client.FirstName,
                LastName = client.LastName,
                Email = client.Email,
                PhoneNumber = client.PhoneNumber,
                NationalityId = client.NationalityId,
                Status = client.Status,
                RegistrationDate = client.RegistrationDate
            };
        }

        // The first client matching a predicate made of equalities joined by &&, e.g. x => x.Id == id.
        public Task<Client> FindWhere(Expression<Func<Client, bool>> predicate)
        {
            // Each equality adds one "`Column` = @pN" entry. For x => x.Id == id && x.Status == s,
            // this gives "`Id` = @p0 AND `Status` = @p1" with p0 and p1 set to the current values
            // of id and s.
            var conditions = new List<string>();
            var args = new DynamicParameters();
            Collect(predicate.Body, conditions, args);
            // Several matches return the lowest Id. A predicate with no equalities would leave
            // WHERE empty, but Collect throws before that can happen.
            return _dataStore.QueryFirstOrDefault<Client>($"SELECT * FROM `Client` WHERE {string.Join(" AND ", conditions)} ORDER BY `Id` LIMIT 1", args);
        }

        /// <summary>
        /// AndAlso nodes are walked left then right, so placeholder numbers follow reading order.
        /// Any other node type, such as ||, != or a method call, throws NotSupportedException.
        /// </summary>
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
                // The column is whichever side is a member read directly on the lambda parameter,
                // so both x.Id == id and id == x.Id work. A nested member like x.A.B is not
                // treated as a column.
                var (member, value) = StripConvert(equal.Left) is MemberExpression m && m.Expression is ParameterExpression ? (m, equal.Right) : ((MemberExpression)StripConvert(equal.Right), equal.Left);
                // Numbering from conditions.Count keeps placeholder names unique across the whole
                // expression.
                var name = "p" + conditions.Count;
                // The C# member name is used as the column name without any mapping, so it must
                // match the column exactly.
                conditions.Add($"`{member.Member.Name}` = @{name}");
                // The value side is compiled and run at call time, so captured variables give
                // their current value.
                args.Add(name, Expression.Lambda(value).Compile().DynamicInvoke());
                return;
            }
            throw new NotSupportedException($"Unsupported condition: {expression}");
        }

        private static Expression StripConvert(Expression expression)
        {
            // Only one outer Convert is removed, enough for a member wrapped by an implicit
            // conversion such as an enum or nullable comparison.
            return expression is UnaryExpression unary && unary.NodeType == ExpressionType.Convert ? unary.Operand : expression;
        }

        // Once a ported-in number is with the operator, its owner's account takes the given status.
        public Task UpdateStatusAfterMNP(int clientId, ClientStatus status)
        {
            // Runs the same UPDATE as UpdateStatus.
            return _dataStore.Execute("UPDATE `Client` SET `Status` = @status WHERE `Id` = @clientId", new { clientId, status });
        }
    }
}
