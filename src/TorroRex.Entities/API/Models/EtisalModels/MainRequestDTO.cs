/*
 * Main-request option with an id, linked to its parent line type by name in the ticket category
 * hierarchy.
 */
namespace TorroRex.Entities.API.Models.EtisalModels
{
    public class MainRequestDTO
    {
        public int Id { get; set; }
        public string MainRequest { get; set; }
        public string LineType { get; set; }

        public MainRequestDTO(int id, string mainRequest, string lineType)
        {
            Id = id;
            MainRequest = mainRequest;
            LineType = lineType;
        }
    }
}
