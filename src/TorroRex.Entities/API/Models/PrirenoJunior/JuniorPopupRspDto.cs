/*
 * Says whether to show a popup and, with it, a plan's id, offering id, title, description and
 * price.
 */
namespace TorroRex.Entities.API.Models.PrirenoJunior
{
    public class JuniorPopupRspDto
    {
        public bool ShowPopup { get; set; }
        public int PlanId { get; set; }
        public string OfferingId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
    }
}
