/*
 * Error with an integer code and a message.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Dtone
{
    public class DToneError
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
