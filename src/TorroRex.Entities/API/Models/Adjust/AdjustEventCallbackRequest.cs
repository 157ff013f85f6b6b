/*
 * Holds a token and a From to To time window, with no logic of its own.
 */
using System;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventCallbackRequest
    {
        public string AdjustToken { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
    }
}
