/*
 * Charge input made of the msisdn to charge, a decimal fee and a transaction id.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.ITGModels
{
    public class ChargeRequest
    {
        public string msisdn { get; set; }
        public decimal fees { get; set; }
        public string TransactionId { get; set; }
    }
}
