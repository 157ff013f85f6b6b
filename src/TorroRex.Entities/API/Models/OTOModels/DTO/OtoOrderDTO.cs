/*
 * Flat copy of an OtoOrder's identifiers, status, payment, delivery and SIM fields plus its added
 * date, keyed both by the database Id and by the external OtoOrderId string.
 */
using System;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class OtoOrderDTO
    {
        public int Id { get; set; }
        public string OtoOrderId { get; set; }
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public int ClientId { get; set; }
        public OrderType Type { get; set; }
        public OrderOtoStatus Status { get; set; }
        public DeliveryPaymentStatus? PaymentStatus { get; set; }
        public PickupType DeliveryType { get; set; }
        public SimType SimType { get; set; }
        public int? SelectedPlanId { get; set; }
        public bool IndividualCheckComplete { get; set; }
        public DateTime AddedDate { get; set; }

        /// <summary>
        /// Every field is copied as is: Status stays the raw OrderOtoStatus, unlike
        /// OrderListMobileView which maps it, nullable fields keep their nulls, and a null order
        /// throws NullReferenceException on the first read.
        /// </summary>
        public OtoOrderDTO(OtoOrder order)
        {
            Id = order.Id;
            OtoOrderId = order.OtoOrderId;
            MSISDN = order.MSISDN;
            ICCID = order.ICCID;
            ClientId = order.ClientId;
            Type = order.Type;
            Status = order.Status;
            PaymentStatus = order.PaymentStatus;
            DeliveryType = order.DeliveryType;
            SimType = order.SimType;
            SelectedPlanId = order.SelectedPlanId;
            IndividualCheckComplete = order.IndividualCheckComplete;
            AddedDate = order.AddedDate;
        }
    }
}
