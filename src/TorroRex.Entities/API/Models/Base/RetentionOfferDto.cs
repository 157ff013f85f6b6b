/*
 * Describes one retention offer: its string id, the plan it belongs to, a title, a price, a
 * description and a validity given as text.
 */
namespace TorroRex.Entities.API.Models.Base
{
    public class RetentionOfferDto
    {
        public string RetentionOfferId { get; set; }
        public int PlanId { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
        public string Description { get; set; }
        public string Validity { get; set; }
    }
}
