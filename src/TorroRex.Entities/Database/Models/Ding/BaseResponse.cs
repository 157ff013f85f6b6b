/*
 * Base for the Ding response models: a result code plus a list of error codes.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.Database.Models.Ding
{
    public class BaseResponse
    {
        public int ResultCode { get; set; }
        public List<ErrorCode> ErrorCodes { get; set; }

        /// <summary>
        /// Starts ErrorCodes as an empty list, so callers can iterate it without a null check
        /// unless something assigns null later.
        /// </summary>
        public BaseResponse()
        {
            ErrorCodes = new List<ErrorCode>();
        }
    }
}
