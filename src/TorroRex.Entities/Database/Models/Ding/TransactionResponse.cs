/*
 * Single-transfer response that adds a TransferRecord to BaseResponse.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class TransactionResponse : BaseResponse
    {
        public TransferRecord TransferRecord { get; set; }
    }
}
