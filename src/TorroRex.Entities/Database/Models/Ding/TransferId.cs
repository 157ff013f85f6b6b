/*
 * Transfer identifiers: TransferRef and DistributorRef.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class TransferId
    {
        public string TransferRef { get; set; }
        public string DistributorRef { get; set; }
    }
}
