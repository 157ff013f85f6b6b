/*
 * First sub-request option with an id, linked to its parent main request by name in the ticket
 * category hierarchy.
 */
namespace TorroRex.Entities.API.Models.EtisalModels
{
    public class SubRequest1DTO
    {
        public int Id { get; set; }
        public string SubRequest1 { get; set; }
        public string MainRequest { get; set; }

        public SubRequest1DTO(int id, string subRequest1, string mainRequest)
        {
            Id = id;
            SubRequest1 = subRequest1;
            MainRequest = mainRequest;
        }
    }
}
