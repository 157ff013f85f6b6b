/*
 * Stores a client order identified by OtoOrderId, from creation through status updates. Each
 * public constructor takes a different request model. All but the port-in one hand the shared
 * fields to the private constructor, which also sets Status to Created and AddedDate to the
 * current UTC time. Each constructor then copies only the fields its model provides and leaves the
 * rest at their defaults. After creation, Update is the one method that changes an order, and it
 * sets only Status.
 */
using System;
using TorroRex.Entities.API.Models.OrderModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.Enums;
namespace TorroRex.Entities.Database.Models
{
    public class OtoOrder
    {
        /// <summary>
        /// Sets nothing, so Status holds the OrderOtoStatus whose value is 0 and AddedDate is
        /// DateTime.MinValue.
        /// </summary>
        public OtoOrder()
        {
        }

        // The item is kept by its name, as the delivery service (which looks its SKU up again) and the payment services read it;
        // the SKU the order creators look up before is not kept.
        public OtoOrder(string otoOrderId, string productSku, int? clientAddressId, int clientId, CreateDeliveryOrderModel order, OrderType type, int extraSimCount)
            : this(otoOrderId, clientId, order.MSISDN, order.ICCID, order.PrimaryPlanId, order.SimType, type)
        {
            BoughtItemName = order.ItemToBeDeliveredName;
            ClientAddressId = clientAddressId;
            // Only this constructor and the junior one set SecondaryPlanId; orders built by the
            // others keep it null.
            SecondaryPlanId = order.SecondaryPlanId;
            DeliveryType = order.DeliveryType;
            StoreId = order.StoreId;
            // Taken from the parameter, not from the order model.
            ExtraSimCount = extraSimCount;
        }

        /// <summary>
        /// No ICCID is passed on, so an extra SIM order starts with ICCID null. This is also the
        /// only constructor that sets ESimEmail.
        /// </summary>
        public OtoOrder(string otoOrderId, string productSku, int? clientAddressId, int clientId, CreateExtraSimOrderModel order, OrderType type, int extraSimCount)
            : this(otoOrderId, clientId, order.MSISDN, null, order.PrimaryPlanId, order.SimType, type)
        {
            BoughtItemName = order.ItemToBeDeliveredName;
            ClientAddressId = clientAddressId;
            DeliveryType = order.DeliveryType;
            StoreId = order.StoreId;
            ESimEmail = order.EsimEmail;
            ExtraSimCount = extraSimCount;
        }

        /// <summary>
        /// Takes no extra SIM count, so ExtraSimCount stays 0 and SecondaryPlanId stays null.
        /// </summary>
        public OtoOrder(string otoOrderId, string productSku, int? clientAddressId, int clientId, CreateSimReplacmentModel order, OrderType type)
            : this(otoOrderId, clientId, order.MSISDN, order.ICCID, order.PrimaryPlanId, order.SimType, type)
        {
            BoughtItemName = order.ItemToBeDeliveredName;
            ClientAddressId = clientAddressId;
            DeliveryType = order.DeliveryType;
            StoreId = order.StoreId;
        }

        /// <summary>
        /// Sets no item name, address, delivery type or store. These stay null, or take the
        /// PickupType whose value is 0.
        /// </summary>
        public OtoOrder(string otoOrderId, int clientId, CreateBlueJuniorOrderModel order, OrderType type)
            : this(otoOrderId, clientId, order.MSISDN, order.ICCID, order.PrimaryPlanId, order.SimType, type)
        {
            SecondaryPlanId = order.SecondaryPlanId;
        }

        /// <summary>
        /// SelectedPlanId is nullable, but every order built through this constructor gets a value
        /// for it.
        /// </summary>
        private OtoOrder(string otoOrderId, int clientId, string msisdn, string iccid, int selectedPlanId, SimType simType, OrderType type)
        {
            OtoOrderId = otoOrderId;
            ClientId = clientId;
            MSISDN = msisdn;
            ICCID = iccid;
            SelectedPlanId = selectedPlanId;
            SimType = simType;
            Type = type;
            Status = OrderOtoStatus.Created;
            AddedDate = DateTime.UtcNow;
        }

        public int Id { get; set; }
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public string OtoOrderId { get; set; }
        /// <summary>
        /// No constructor sets PaymentStatus, so a new order starts with it null.
        /// </summary>
        public TorroRex.Entities.Enums.DeliveryPaymentStatus? PaymentStatus { get; set; }
        public int? SelectedPlanId { get; set; }
        public int ClientId { get; set; }
        public TorroRex.Entities.Enums.OrderType Type { get; set; }
        public TorroRex.Entities.Enums.SimType SimType { get; set; }
        public string BoughtItemName { get; set; }
        public TorroRex.Entities.Enums.SimActivationStatus? SimReplacementActivationStatus { get; set; }

        /// <summary>
        /// No constructor sets NumberTier, so a new order holds the NumberTiers value 0.
        /// </summary>
        public NumberTiers NumberTier { get; set; }

        public int? SecondaryPlanId { get; set; }

        public PickupType DeliveryType { get; set; }

        public int ExtraSimCount { get; set; }

        public OrderOtoStatus Status { get; set; }

        public int? ClientAddressId { get; set; }

        public int? StoreId { get; set; }

        /// <summary>
        /// No constructor sets Email; the extra SIM constructor fills ESimEmail instead.
        /// </summary>
        public string Email { get; set; }

        public string Note { get; set; }

        public bool IndividualCheckComplete { get; set; }

        public DateTime AddedDate { get; set; }

        public DateTime? ActivationDateTime { get; set; }

        /// <summary>
        /// Builds a port-in order without the private constructor. ClientId and MSISDN come from
        /// the PortInRequest rather than the order model, and Type is always PortIn. It repeats the
        /// Created status and the UTC AddedDate itself, so a change to those starting values in the
        /// private constructor must be made here too.
        /// </summary>
        public OtoOrder(string otoOrderId, string productSku, int? clientAddressId, PortInRequest portInRequest,
            CreatePortInOrderModel order, int extraSimCount)
        {
            OtoOrderId = otoOrderId;
            BoughtItemName = order.ItemToBeDeliveredName;
            ClientAddressId = clientAddressId;
            ClientId = portInRequest.ClientId;
            MSISDN = portInRequest.MSISDN;
            SelectedPlanId = order.PrimaryPlanId;
            SimType = order.SimType;
            ICCID = order.ICCID;
            DeliveryType = order.DeliveryType;
            StoreId = order.StoreId;
            ExtraSimCount = extraSimCount;
            Type = OrderType.PortIn;
            Status = OrderOtoStatus.Created;
            AddedDate = DateTime.UtcNow;
        }

        /// <summary>
        /// Copies only Status from the model; no other property of the order changes.
        /// </summary>
        public void Update(UpdateOrderModel model)
        {
            Status = model.Status;
        }

        public string ESimEmail { get; set; }
        /// <summary>
        /// Nullable and set by no constructor, like ActivationDateTime.
        /// </summary>
        public DateTime? LastActivationDate { get; set; }

        public string NationalityAr { get; set; }
        public string NationalityEn { get; set; }
    }
}
