/*
 * Holds a shared comparer that treats supplementary offering DTOs as equal when their OfferingId
 * values match.
 */
using System.Collections.Generic;
using TorroRex.Common.Comparers;
using TorroRex.Entities.API.Models.HuaweiModels;

namespace TorroRex.Services.Comparers
{
    public class OfferingComparer
    {
        /// <summary>
        /// Other fields of the DTO are left out of the key.
        /// </summary>
        public static readonly IEqualityComparer<SupplementaryOfferingDTO> OfferingIdComparer = new CustomEqualityComparer<SupplementaryOfferingDTO>(a => new { a.OfferingId });
    }
}
