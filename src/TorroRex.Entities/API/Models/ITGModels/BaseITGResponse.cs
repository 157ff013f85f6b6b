/*
 * Base response made of an integer code and a message string.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.ITGModels
{
    public class BaseITGResponse
    {
        public int code { get; set; }
        public string msg { get; set; }
    }
}
