/*
 * Second sub-request option with an id, linked to its parent first sub-request by name in the
 * category hierarchy.
 */
namespace TorroRex.Entities.API.Models.EtisalModels
{
    public class SubRequest2DTO
    {
        public int Id { get; set; }
        public string SubRequest2 { get; set; }
        public string SubRequest1 { get; set; }

        public SubRequest2DTO(int id, string subRequest2, string subRequest1)
        {
            Id = id;
            SubRequest2 = subRequest2;
            SubRequest1 = subRequest1;
        }
    }
}
