/*
 * Holds a port-in request: its client, current operator, MSISDN, porting status, optional MNP
 * status, request time and optional associated order id.
 */
using System;

namespace TorroRex.Entities.API.Models.Portability
{
    public class PortInRequest
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public int CurrentOperatorId { get; set; }

        public string MSISDN { get; set; }
        public TorroRex.Entities.Enums.NumberPortingStatus Status { get; set; }
        public TorroRex.Entities.Enums.MNPStatus? MNPStatus { get; set; }
        public DateTime RequestedAt { get; set; }
        public int? AssociatedOrderId { get; set; }
    }
}
