/*
 * Describes one bill: service charge lines, optional paid, due and generated dates, invoice and
 * open amounts, and tax. The charge list starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class BillDetailsResponseDTO
    {
        public List<ServiceDTO> ServiceCharges { get; set; } = new List<ServiceDTO>();
        public DateTime? PaidDate { get; set; }
        public DateTime? DueDate { get; set; }
        public DateTime? GenerateDate { get; set; }
        public decimal InvoiceAmount { get; set; }
        public decimal OpenAmount { get; set; }
        public decimal Tax { get; set; }
    }
}
