/*
 * Holds a title and a subtitle for the offer message that PrimaryPlansResponse carries.
 */
namespace TorroRex.Entities.API.Models.PlanModels.Mobile
{
    public class OfferMessage
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
    }
}
