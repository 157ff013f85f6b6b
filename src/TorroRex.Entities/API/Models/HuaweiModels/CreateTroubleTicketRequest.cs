/*
 * Holds a trouble ticket's title and description as two plain strings, with no logic.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class CreateTroubleTicketRequest
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
