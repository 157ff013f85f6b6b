/*
 * Pairs a request type with a line type, one step of the ticket category hierarchy.
 */
namespace TorroRex.Entities.API.Models.EtisalModels
{
    public class LineTypeDTO
    {
        public string RequestType { get; set; }
        public string LineType { get; set; }

        public LineTypeDTO(string requestType, string lineType)
        {
            RequestType = requestType;
            LineType = lineType;
        }
    }
}
