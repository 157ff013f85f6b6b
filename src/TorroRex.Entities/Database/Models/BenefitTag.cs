/*
 * Links one benefit to one tag by their ids.
 */
namespace TorroRex.Entities.Database.Models
{
    public class BenefitTag
    {
        public int Id { get; set; }
        public int BenefitId { get; set; }
        public int TagId { get; set; }
    }
}
