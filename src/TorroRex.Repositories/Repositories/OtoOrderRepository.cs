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
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT o.* FROM `OtoOrder` o JOIN `ClientMsisdn` m ON m.`PhoneNumber` = o.`MSISDN` WHERE m.`ClientId` = @clientId AND o.`MSISDN` = @msisdn ORDER BY o.`Id` DESC LIMIT 1", new { clientId, msisdn });
        }

        public Task<OtoOrder> GetByOtoOrderId(string otoOrderId)
        {
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `OtoOrderId` = @otoOrderId LIMIT 1", new { otoOrderId });
        }

        private const string PurchasedSims = "SELECT o.`Id` AS `OrderId`, o.`MSISDN`, o.`ICCID`, o.`SimType`, o.`BoughtItemName`, COALESCE(e.`Id`, 0) AS `ExtraSimId`, e.`Msisdn` AS `ExtraSimMSISDN`, e.`ICCID` AS `ExtraSimICCID`, e.`SimType` AS `ExtraSimType`, e.`ActivationStatus` AS `ExtraSimActivationStatus` FROM `OtoOrder` o LEFT JOIN `ExtraSimOtoOrder` e ON e.`OtoOrderId` = o.`Id` WHERE o.`ClientId` = @clientId";
        private static readonly DeliveryPaymentStatus[] Paid = { DeliveryPaymentStatus.Paid, DeliveryPaymentStatus.PAID, DeliveryPaymentStatus.Completed, DeliveryPaymentStatus.COMPLETED };

        // Every order of the client with each of its extra SIMs (one row per extra SIM, or one row without).
        public Task<IEnumerable<PurchasedSim>> GetClientPurchasedSims(int clientId, bool onlyPaid)
        {
            return _dataStore.Query<PurchasedSim>(PurchasedSims + " AND (@onlyPaid = 0 OR o.`PaymentStatus` IN @paid) ORDER BY o.`Id`, e.`Id`", new { clientId, onlyPaid, paid = Paid });
        }

        public Task<OtoOrder> GetClientsLatestSIMOrder(int clientId, string msisdn, OrderType? type = null)
        {
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `MSISDN` = @msisdn AND (@type IS NULL OR `Type` = @type) ORDER BY `Id` DESC LIMIT 1", new { clientId, msisdn, type });
        }

        public Task<OtoOrder> GetClientLastSimReplacementOrderID(int clientId)
        {
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `Type` = @type AND (`SimReplacementActivationStatus` IS NULL OR `SimReplacementActivationStatus` <> @cancelled) ORDER BY `Id` DESC LIMIT 1", new { clientId, type = OrderType.SimReplacement, cancelled = SimActivationStatus.Cancelled });
        }

        public Task<IEnumerable<OtoOrder>> GetSimReplacementOrders(int clientId)
        {
            return _dataStore.Query<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId AND `Type` = @type", new { clientId, type = OrderType.SimReplacement });
        }

        public Task<PurchasedSim> GetClientsLatestInactiveExtraSimOrder(int clientId)
        {
            return _dataStore.QueryFirstOrDefault<PurchasedSim>(PurchasedSims + " AND e.`Id` IS NOT NULL AND (e.`ActivationStatus` IS NULL OR e.`ActivationStatus` <> @activated) ORDER BY e.`Id` DESC LIMIT 1", new { clientId, activated = SimActivationStatus.Activated });
        }

        public Task<OtoOrder> GetClientsLatestOrder(int clientId)
        {
            return _dataStore.QueryFirstOrDefault<OtoOrder>("SELECT * FROM `OtoOrder` WHERE `ClientId` = @clientId ORDER BY `Id` DESC LIMIT 1", new { clientId });
        }

        public Task<IEnumerable<OtoOrder>> GetExtraSimOrders(int clientId)
        {
            return _dataStore.Query<OtoOrder>("SELECT o.* FROM `OtoOrder` o WHERE o.`ClientId` = @clientId AND EXISTS (SELECT 1 FROM `ExtraSimOtoOrder` e WHERE e.`OtoOrderId` = o.`Id`)", new { clientId });
        }

        public Task UpdateOrderPaymentStatus(string otoOrderId, DeliveryPaymentStatus paymentStatus)
        {
            return _dataStore.Execute("UPDATE `OtoOrder` SET `PaymentStatus` = @paymentStatus WHERE `OtoOrderId` = @otoOrderId", new { otoOrderId, paymentStatus });
        }
    }
}
