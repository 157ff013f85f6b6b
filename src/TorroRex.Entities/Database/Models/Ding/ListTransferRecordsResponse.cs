/*
 * Transfer-record list response that adds Items to BaseResponse.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class ListTransferRecordsResponse : BaseResponse
    {
        public List<TransactionResponse> Items { get; set; }
    }
}
