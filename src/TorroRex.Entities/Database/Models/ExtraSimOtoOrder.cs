/*
 * Extra-SIM order line for an OTO order, holding SIM type, number, ICCID, external order id, an
 * optional price and activation status, and audit dates.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class ExtraSimOtoOrder
    {
        public int Id { get; set; }
        public int OtoOrderId { get; set; }
        public SimType SimType { get; set; }
        public string Msisdn { get; set; }
        public string ICCID { get; set; }
        public string ExternalOrderId { get; set; }
        public decimal? Price { get; set; }
        public SimActivationStatus? ActivationStatus { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// Alias for Msisdn: both names read and write the same value, so setting either one
        /// changes both.
        /// </summary>
        public string MSISDN { get => Msisdn; set => Msisdn = value; }
    }
}
