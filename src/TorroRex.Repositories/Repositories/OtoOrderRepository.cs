/*
 * Reads and writes SIM delivery orders in OtoOrder. It joins ExtraSimOtoOrder for the extra SIMs
 * an order carries, ClientMsisdn to tie a number to its client, and Client for the report view.
 * Single-order lookups take the highest Id as the latest, and lists go in Id order unless a report
 * sorts by date. Shared SQL fragments and the status and type arrays live in static fields, so
 * every query using one changes with it. Two methods write only PaymentStatus, one keyed by
 * OtoOrderId and one by Id.
 */
using System;
using System.Linq;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.WebParams.Base;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    public class OtoOrderRepository : BaseRepository<OtoOrder>, IOtoOrderRepository
    {
        public OtoOrderRepository(IDataStore dataStore) : base(dataStore)
        {
        }

        public Task<OtoOrder> GetOrder(int id)
        {
            return Find(id);
        }

        public Task<OtoOrder> GetOrder(int clientId, string msisdn)
        {
            // The join through ClientMsisdn keeps an order only when its number is linked to this
            // client there. The ClientId stored on the order row itself is not compared.
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT o.* FROM `OtoOrder` o JOIN `ClientMsisdn` m ON m.`PhoneNumber` = o.`MSISDN` WHERE m.`ClientId` = @clientId AND o.`MSISDN` = @msisdn ORDER BY o.`Id` DESC LIMIT 1", new { clientId, msisdn });
        }

        public Task<OtoOrder> GetByOtoOrderId(string otoOrderId)
        {
            // There is no ORDER BY, so if the external id repeats, the database decides which row
            // comes back.
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `OtoOrderId` = @otoOrderId LIMIT 1", new { otoOrderId });
        }

        // The client's latest paid SIM order (one with a selected plan) for the number.
        public Task<OtoOrder> GetLastPaidSimOrder(string msisdn, int clientId)
        {
            // Paid is passed as an array, which Dapper expands into the IN list.
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `MSISDN` = @msisdn AND `ClientId` = @clientId AND `SelectedPlanId` IS NOT NULL AND `PaymentStatus` IN @paid ORDER BY `Id` DESC LIMIT 1",
                new { msisdn, clientId, paid = Paid });
        }

        /// <summary>
        /// The fragment ends on the client filter so callers can append " AND ..." conditions. The
        /// LEFT JOIN keeps an order without extra SIMs as one row, with ExtraSimId set to 0 through
        /// COALESCE and the other extra columns null. An order with two extra SIMs yields two rows.
        /// </summary>
        private const string PurchasedSims = "SELECT o.`Id` AS `OrderId`, o.`MSISDN`, o.`ICCID`, o.`SimType`, o.`BoughtItemName`, COALESCE(e.`Id`, 0) AS `ExtraSimId`, e.`Msisdn` AS `ExtraSimMSISDN`, e.`ICCID` AS `ExtraSimICCID`, e.`SimType` AS `ExtraSimType`, e.`ActivationStatus` AS `ExtraSimActivationStatus` FROM `OtoOrder` o LEFT JOIN `ExtraSimOtoOrder` e ON e.`OtoOrderId` = o.`Id` WHERE o.`ClientId` = @clientId";
        /// <summary>
        /// Every query filtering on paid orders reads this array, so adding a status here widens
        /// all of them together.
        /// </summary>
        private static readonly DeliveryPaymentStatus[] Paid = { DeliveryPaymentStatus.Paid };

        // Every order of the client with each of its extra SIMs (one row per extra SIM, or one row without).
        public Task<IEnumerable<PurchasedSim>> GetClientPurchasedSims(int clientId, bool onlyPaid)
        {
            // With onlyPaid false, @onlyPaid = 0 holds and every order passes. With onlyPaid true,
            // only orders whose PaymentStatus is in Paid pass.
            return _dataStore.Query<PurchasedSim>(PurchasedSims + " AND (@onlyPaid = 0 OR o.`PaymentStatus` IN @paid) ORDER BY o.`Id`, e.`Id`", new { clientId, onlyPaid, paid = Paid });
        }

        public Task<OtoOrder> GetClientsLatestSIMOrder(int clientId, string msisdn, OrderType? type = null)
        {
            // A null type disables the type filter, so the newest order of any type for the client
            // and number comes back.
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `MSISDN` = @msisdn AND (@type IS NULL OR `Type` = @type) ORDER BY `Id` DESC LIMIT 1", new { clientId, msisdn, type });
        }

        public Task<OtoOrder> GetClientLastSimReplacementOrderID(int clientId)
        {
            // A NULL activation status counts as not cancelled; without the IS NULL test, <> alone
            // would skip such rows. The whole order is returned, not just its id.
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `Type` = @type AND (`SimReplacementActivationStatus` IS NULL OR `SimReplacementActivationStatus` <> @cancelled) ORDER BY `Id` DESC LIMIT 1", new { clientId, type = OrderType.SimReplacement, cancelled = SimActivationStatus.Cancelled });
        }

        public Task<IEnumerable<OtoOrder>> GetSimReplacementOrders(int clientId)
        {
            // Returns every replacement order of the client, with no ORDER BY.
            return _dataStore.Query<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `Type` = @type", new { clientId, type = OrderType.SimReplacement });
        }

        public Task<PurchasedSim> GetClientsLatestInactiveExtraSimOrder(int clientId)
        {
            // e.Id IS NOT NULL drops the LEFT JOIN rows of orders without extra SIMs, and a NULL
            // activation status counts as not activated. Rows are sorted by extra SIM id, so the
            // newest unactivated extra SIM decides which row comes back, not the newest order.
            return _dataStore.QueryFirstOrDefault<PurchasedSim>(PurchasedSims + " AND e.`Id` IS NOT NULL AND (e.`ActivationStatus` IS NULL OR e.`ActivationStatus` <> @activated) ORDER BY e.`Id` DESC LIMIT 1", new { clientId, activated = SimActivationStatus.Activated });
        }

        public Task<OtoOrder> GetClientsLatestOrder(int clientId)
        {
            // Returns the newest order of any type for the client.
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId ORDER BY `Id` DESC LIMIT 1", new { clientId });
        }

        public Task<IEnumerable<OtoOrder>> GetExtraSimOrders(int clientId)
        {
            // EXISTS returns each order once however many extra SIMs it has, where a join would
            // repeat the order.
            return _dataStore.Query<OtoOrder>("SELECT o.* FROM `OtoOrder` o WHERE o.`ClientId` = @clientId AND EXISTS (SELECT 1 FROM `ExtraSimOtoOrder` e WHERE e.`OtoOrderId` = o.`Id`)", new { clientId });
        }

        public Task UpdateOrderPaymentStatus(string otoOrderId, DeliveryPaymentStatus paymentStatus)
        {
            // Every row with this external id gets the new status; when no row has it, nothing
            // changes.
            return _dataStore.Execute("UPDATE `OtoOrder` SET `PaymentStatus` = @paymentStatus WHERE `OtoOrderId` = @otoOrderId", new { otoOrderId, paymentStatus });
        }

        // Each order with the client who placed it, as the SIM order report shows it.
        private const string REPORT_VIEW = "SELECT o.`Id`, o.`OtoOrderId`, o.`MSISDN`, o.`ICCID`, o.`ClientId`, c.`FirstName`, c.`LastName`, "
            + "COALESCE(NULLIF(c.`CommunicationEmail`, ''), c.`Email`) AS `Email`, c.`PhoneNumber`, o.`SimType`, o.`DeliveryType`, o.`PaymentStatus`, "
            + "o.`AddedDate`, o.`ActivationDateTime` FROM `OtoOrder` o LEFT JOIN `Client` c ON c.`Id` = o.`ClientId`";

        /// <summary>
        /// Whitelist for GetTotalsViewReport. The requested date column is matched against these
        /// names case-insensitively, and the spelling stored here is what goes into the SQL.
        /// </summary>
        private static readonly string[] ReportColumns = { "Id", "OtoOrderId", "MSISDN", "ICCID", "ClientId", "AddedDate", "ActivationDateTime" };

        public Task<OtoOrder> GetOtoOrder(int? clientId, DeliveryPaymentStatus paymentStatus, string boughtItemName)
        {
            // Returns the newest order of the client in this payment status for the named bought
            // item.
            return _dataStore.QueryFirstOrDefault<OtoOrder>(
                "SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `PaymentStatus` = @paymentStatus AND `BoughtItemName` = @boughtItemName ORDER BY `Id` DESC LIMIT 1",
                new { clientId, paymentStatus, boughtItemName });
        }

        // The same SIM order of the same client (number, plans, SIM and delivery) that is not paid yet.
        public Task<OtoOrder> FilterDuplicatedOrder(int clientId, CreateDeliveryOrderModel order)
        {
            // <=> is MySQL's null-safe equality, so an order without a secondary plan matches rows
            // whose SecondaryPlanId is NULL. A NULL PaymentStatus counts as unpaid, the same as
            // Unpaid.
            return _dataStore.QueryFirstOrDefault<OtoOrder>(
                "SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `MSISDN` = @msisdn AND `SelectedPlanId` = @primaryPlanId "
                + "AND `SecondaryPlanId` <=> @secondaryPlanId AND `SimType` = @simType AND `DeliveryType` = @deliveryType "
                + "AND (`PaymentStatus` IS NULL OR `PaymentStatus` = @unpaid) ORDER BY `Id` DESC LIMIT 1",
                new
                {
                    clientId,
                    msisdn = order.MSISDN,
                    primaryPlanId = order.PrimaryPlanId,
                    secondaryPlanId = order.SecondaryPlanId,
                    simType = order.SimType,
                    deliveryType = order.DeliveryType,
                    unpaid = DeliveryPaymentStatus.Unpaid
                });
        }

        public async Task<TTotals> GetTotalsWithData<TParameters, TTotals>(TParameters parameters, string countColumn) where TParameters : WebParameters where TTotals : TotalsBase<OtoOrder>, new()
        {
            // GetTotals and GetAll run as separate calls with the same parameters, and Data is
            // filled from the second call.
            var totals = await GetTotals<TParameters, TTotals>(parameters, countColumn);
            totals.Data = (await GetAll(parameters)).ToList();
            return totals;
        }

        // Orders that have the date the column names (activated ones for ActivationDateTime), newest first, a page at a time.
        public async Task<TotalsBase<SimOrderReportView>> GetTotalsViewReport<TParameters, TView>(TParameters parameters, string dateColumn) where TParameters : WebParameters where TView : SimOrderReportView
        {
            // Only a name in ReportColumns can reach the SQL text. Any other dateColumn, including
            // null, makes First throw InvalidOperationException before any query runs.
            var column = ReportColumns.First(c => string.Equals(c, dateColumn, StringComparison.OrdinalIgnoreCase));
            // The same WHERE clause serves both the count and the page query, so Count reflects
            // the same filter as Data.
            var where = $" WHERE o.`{column}` IS NOT NULL";
            var args = new Dapper.DynamicParameters();
            if (!string.IsNullOrWhiteSpace(parameters?.Search))
            {
                where += " AND (o.`OtoOrderId` LIKE @search OR o.`MSISDN` LIKE @search OR o.`ICCID` LIKE @search)";
                // The search text is wrapped in % for a contains match on order id, number or
                // ICCID, and it is bound as a parameter.
                args.Add("search", $"%{parameters.Search}%");
            }
            // The count query runs before limit and offset are added to args, so it counts every
            // matching row.
            var count = await _dataStore.ExecuteScalar<int>($"SELECT COUNT(*) FROM `OtoOrder` o{where}", args);
            var sql = $"{REPORT_VIEW}{where} ORDER BY o.`{column}` DESC";
            var perPage = parameters?.PerPage ?? 0;
            if (perPage > 0)
            {
                args.Add("limit", perPage);
                // A page below 1 counts as 1; at 20 per page, page 3 skips 40 rows.
                args.Add("offset", (Math.Max(parameters.Page, 1) - 1) * perPage);
                sql += " LIMIT @limit OFFSET @offset";
            }
            // PageCount rounds up, so 45 rows at 20 per page give 3. Without a page size, all rows
            // come on one page, or zero pages when nothing matches.
            return new TotalsBase<SimOrderReportView>
            {
                Count = count,
                PageCount = perPage > 0 ? (count + perPage - 1) / perPage : (count > 0 ? 1 : 0),
                Data = (await _dataStore.Query<SimOrderReportView>(sql, args)).ToList()
            };
        }

        /// <summary>
        /// In the view, Email is CommunicationEmail unless that is NULL or empty, so '' falls back
        /// to Email. The LEFT JOIN keeps orders with no matching client and leaves their client
        /// fields null. This list skips orders without a number and puts the oldest first.
        /// </summary>
        public Task<IEnumerable<SimOrderReportView>> GetSimOrderReportView()
        {
            return _dataStore.Query<SimOrderReportView>($"{REPORT_VIEW} WHERE o.`MSISDN` IS NOT NULL ORDER BY o.`AddedDate`");
        }

        /// <summary>
        /// Order types that deliver a SIM. Both GetSimOrderByPhoneNumber and GetClientSimOrders
        /// filter on this list.
        /// </summary>
        private static readonly OrderType[] SimOrderTypes = { OrderType.NewSim, OrderType.SimOnly, OrderType.ExtraSim, OrderType.JuniorBlue, OrderType.BlueJunior, OrderType.PortIn, OrderType.SimReplacement, OrderType.New };

        // The latest order that delivers a SIM for the number.
        public Task<OtoOrder> GetSimOrderByPhoneNumber(string msisdn)
        {
            // Only types in SimOrderTypes count, so other order types for the number are skipped.
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `MSISDN` = @msisdn AND `Type` IN @types ORDER BY `Id` DESC LIMIT 1", new { msisdn, types = SimOrderTypes });
        }

        // The order asked for, or, when none is named, the client's latest order of the type.
        public Task<OtoOrder> FindByIdOrGetLatestOrder(int? orderId, int clientId, OrderType type)
        {
            if (orderId.HasValue)
            {
                // When an id is given, the client and type play no part in the lookup.
                return Find(orderId.Value);
            }
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `Type` = @type ORDER BY `Id` DESC LIMIT 1", new { clientId, type });
        }

        // The order with each of its extra SIMs, one row per extra SIM; none when it has no extra SIMs.
        public Task<IEnumerable<PurchasedSim>> GetOrderWithExtraSims(int orderId)
        {
            // The inner join returns no rows both for an unknown order and for an order without
            // extra SIMs.
            return _dataStore.Query<PurchasedSim>("SELECT o.`Id` AS `OrderId`, o.`MSISDN`, o.`ICCID`, o.`SimType`, o.`BoughtItemName`, e.`Id` AS `ExtraSimId`, e.`Msisdn` AS `ExtraSimMSISDN`, e.`ICCID` AS `ExtraSimICCID`, e.`SimType` AS `ExtraSimType`, e.`ActivationStatus` AS `ExtraSimActivationStatus` "
                + "FROM `OtoOrder` o JOIN `ExtraSimOtoOrder` e ON e.`OtoOrderId` = o.`Id` WHERE o.`Id` = @orderId ORDER BY e.`Id`", new { orderId });
        }

        public Task<OtoOrder> GetOrderWithBlueJunior(int orderId)
        {
            // Nothing is found when the id exists but the order's type is not JUNIOR.
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `Id` = @orderId AND `Type` = @type", new { orderId, type = OrderType.JUNIOR });
        }

        // A paid order is marked completed.
        public Task CompleteOrder(OtoOrder order)
        {
            // The passed entity is changed first, so the caller's object matches the row. Only
            // PaymentStatus is written, and other edits to the object stay unsaved.
            order.PaymentStatus = DeliveryPaymentStatus.COMPLETED;
            return _dataStore.Execute("UPDATE `OtoOrder` SET `PaymentStatus` = @PaymentStatus WHERE `Id` = @Id", new { order.PaymentStatus, order.Id });
        }

        public Task<OtoOrder> GetExistingSIMOrder(int clientId, CreateDeliveryOrderModel order)
        {
            // Runs the same lookup as FilterDuplicatedOrder.
            return FilterDuplicatedOrder(clientId, order);
        }

        // The same junior order of the same client (number, plans and SIM) that is not paid yet.
        public Task<OtoOrder> GetExistingSIMJuniorOrder(int clientId, CreateBlueJuniorOrderModel order)
        {
            // Unlike FilterDuplicatedOrder, the type must be JUNIOR and the delivery type is not
            // compared. <=> again lets a missing secondary plan match NULL.
            return _dataStore.QueryFirstOrDefault<OtoOrder>(
                "SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `Type` = @type AND `MSISDN` = @msisdn AND `SelectedPlanId` = @primaryPlanId "
                + "AND `SecondaryPlanId` <=> @secondaryPlanId AND `SimType` = @simType AND (`PaymentStatus` IS NULL OR `PaymentStatus` = @unpaid) ORDER BY `Id` DESC LIMIT 1",
                new
                {
                    clientId,
                    type = OrderType.JUNIOR,
                    msisdn = order.MSISDN,
                    primaryPlanId = order.PrimaryPlanId,
                    secondaryPlanId = order.SecondaryPlanId,
                    simType = order.SimType,
                    unpaid = DeliveryPaymentStatus.Unpaid
                });
        }

        // The client's orders that deliver a SIM.
        public Task<IEnumerable<OtoOrder>> GetClientSimOrders(int clientId)
        {
            // Returns oldest first, filtered by the same SimOrderTypes as
            // GetSimOrderByPhoneNumber.
            return _dataStore.Query<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `Type` IN @types ORDER BY `Id`", new { clientId, types = SimOrderTypes });
        }
    }
}
