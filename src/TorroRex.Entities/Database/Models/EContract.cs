/*
 * Contract record for a client's plan and number choice, with the chosen plan and number tier,
 * each price, the number, an approval flag and the creating server's IP.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class EContract
    {
        public int Id { get; set; }
        public string ContractId { get; set; }
        public int ClientId { get; set; }
        public int SelectedPlanId { get; set; }
        public decimal SelectedPlanPrice { get; set; }
        public TorroRex.Entities.Enums.NumberTiers SelectedNumberCategory { get; set; }
        public decimal SelectedCategoryPrice { get; set; }
        public string SelectedMsisdn { get; set; }
        public bool IsApproved { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// This is a non-nullable int, so it reads 0 until an order is linked.
        /// </summary>
        public int AssociatedOrderId { get; set; }
        public string ServerIP { get; set; }
    }
}
