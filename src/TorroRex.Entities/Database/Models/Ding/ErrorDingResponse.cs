/*
 * Reads a Ding error body; the JSON key ErrorCodes maps onto the Errors list.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class ErrorDingResponse
    {
        [JsonPropertyName("ErrorCodes")]
        public List<ErrorCode> Errors { get; set; }
    }
}
