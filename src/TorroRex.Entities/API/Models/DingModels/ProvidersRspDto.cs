/*
 * Wraps a list of providers.
 */
using System.Collections.Generic;
using TorroRex.Entities.Database.Models.Ding;

namespace TorroRex.Entities.API.Models.DingModels
{
    public class ProvidersRspDto
    {
        public List<DingProvider> Providers { get; set; }
    }
}
