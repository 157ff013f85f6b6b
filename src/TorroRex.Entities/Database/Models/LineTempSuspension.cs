/*
 * Temporary suspension request for a client's number, with the operation type, request date and
 * number of days.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class LineTempSuspension
    {
        public int Id { get; set; }
        public int clientId { get; set; }
        public string PhoneNumber { get; set; }
        public TorroRex.Entities.Enums.LineOperateType OperateType { get; set; }
        public DateTime RequestDate { get; set; }
        public int SuspensionDays { get; set; }
    }
}
