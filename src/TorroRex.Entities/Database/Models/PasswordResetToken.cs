/*
 * A reset token value with an optional expiry; ExpirationDate may be null.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class PasswordResetToken
    {
        public string TokenValue { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
