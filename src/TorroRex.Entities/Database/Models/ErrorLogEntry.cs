/*
 * Log row for one exception, recording the device token type, user, request URL and parameters,
 * exception type, message and stack trace.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class ErrorLogEntry
    {
        public int Id { get; set; }
        public SessionTokenType Device { get; set; }
        public string UserName { get; set; }
        public string RequestUrl { get; set; }
        public string RequestParameters { get; set; }
        public ExceptionType ExceptionType { get; set; }
        public string ExceptionMessage { get; set; }
        public string StackTrace { get; set; }
        /// <summary>
        /// Set to the UTC time when the object is created, so every entry gets a timestamp unless
        /// it is overwritten.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;
    }
}
