/*
 * Filter for listing tracking events: a From–To window and a token, on top of the shared web
 * parameters.
 */
using System;
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.Models.Adjust
{
    public class AdjustEventsParameters : WebParameters
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public string AdjustToken { get; set; }
    }
}
