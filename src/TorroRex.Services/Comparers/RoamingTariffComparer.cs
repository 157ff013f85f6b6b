/*
 * Holds a shared comparer that treats operator DTOs as equal only when both Operator and Country
 * match.
 */
using TorroRex.Common.Comparers;
using TorroRex.Entities.API.Models.RoamingTariffModels;
using System.Collections.Generic;

namespace TorroRex.Services.Comparers
{
    public class RoamingTariffComparer
    {
        /// <summary>
        /// Keying on Country as well keeps the same Operator value in two countries as two distinct
        /// entries.
        /// </summary>
        public static readonly IEqualityComparer<OperatorDTO> OperatorComparer = new CustomEqualityComparer<OperatorDTO>(a => new { a.Operator, a.Country });
    }
}
