/*
 * Error response holding a list of DToneError entries.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Dtone
{
    public class ErrorDToneResponse
    {
        public List<DToneError> Errors { get; set; }
    }
}
