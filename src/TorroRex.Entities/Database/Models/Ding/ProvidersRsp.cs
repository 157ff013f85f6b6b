/*
 * Provider list response that adds Items to BaseResponse.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class ProvidersRsp : BaseResponse
    {
        public List<DingProvider> Items { get; set; }
    }
}
