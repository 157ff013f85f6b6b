using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class ErrorDingResponse
    {
        public List<ErrorCode> Errors { get; set; }
    }
}
