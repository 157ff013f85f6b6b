/*
 * Stores one access token value per row, with its category and the date it was last modified.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database
{
    public class ThirdPartyAccessToken
    {
        public int Id { get; set; }
        public TokenCategory Category { get; set; }
        public string Value { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
