/*
 * Bearer token response whose OAuth-style JSON keys are mapped to the property names by Newtonsoft
 * attributes.
 */
using System;
using Newtonsoft.Json;

namespace TorroRex.Entities.API.Models.EtisalModels
{
    public class EtisalTokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Bound from the JSON key ".expires", which includes a leading dot.
        /// </summary>
        [JsonProperty(".expires")]
        public DateTime ExpiresDateTime { get; set; }
    }
}
