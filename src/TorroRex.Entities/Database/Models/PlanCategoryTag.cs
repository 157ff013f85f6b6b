/*
 * Joins a tag to a category by their two integer ids.
 */
namespace TorroRex.Entities.Database.Models
{
    public class PlanCategoryTag
    {
        public int Id { get; set; }
        public int TagId { get; set; }
        public int CategoryId { get; set; }
    }
}
