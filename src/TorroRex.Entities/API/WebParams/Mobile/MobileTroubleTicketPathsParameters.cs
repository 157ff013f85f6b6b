/*
 * Filter by a single name, without the shared paging fields.
 */
namespace TorroRex.Entities.API.WebParams.Mobile
{
    public class MobileTroubleTicketPathsParameters
    {
        public string Name { get; set; }
    }
}
