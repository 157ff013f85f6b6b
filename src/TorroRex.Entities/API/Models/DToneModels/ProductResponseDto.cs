/*
 * A page of InternationalBenefit items with items per page, item count and page count.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.DToneModels
{
    public class ProductResponseDto
    {
        public List<InternationalBenefit> InternationalBenefits { get; set; }
        public int ItemsPerPage { get; set; }
        public int ItemsCount { get; set; }
        public int PagesCount { get; set; }
    }
}
