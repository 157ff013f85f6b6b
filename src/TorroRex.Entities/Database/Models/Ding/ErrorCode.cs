/*
 * One error entry: a code and its context text.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class ErrorCode
    {
        public string Code { get; set; }
        public string Context { get; set; }
    }
}
