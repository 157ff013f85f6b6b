/*
 * Copies a PlanTag's fields and attaches the category links given for it.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums.Plan;

namespace TorroRex.Entities.API.Models.PlanModels.Tags
{
    public class PlanTagDTO
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public PlanType PlanType { get; set; }
        public bool IsPackage { get; set; }
        public int Sorting { get; set; }
        public List<PlanCategoryTagView> Categories { get; set; }

        /// <summary>
        /// tag is read with no null check, so a null tag throws.
        /// </summary>
        public PlanTagDTO(PlanTag tag, IEnumerable<PlanCategoryTagView> categories)
        {
            Id = tag.Id;
            NameEN = tag.NameEN;
            NameAR = tag.NameAR;
            PlanType = tag.PlanType;
            IsPackage = tag.IsPackage;
            Sorting = tag.Sorting;
            // The sequence is materialized here, so a lazy query runs once at this point; a null
            // sequence becomes an empty list, so Categories is never null after construction.
            Categories = categories?.ToList() ?? new List<PlanCategoryTagView>();
        }
    }
}
