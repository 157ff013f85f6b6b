/*
 * One ticket category path with an id: request type, line type, main request and two sub-request
 * levels, each in English and in an Ar-suffixed Arabic version. AllReports reads its Id and
 * sub-request fields.
 */
namespace TorroRex.Entities.API.Models.EtisalModels.GetAllTTPaths
{
    public class GetAllTTPathsResponse
    {
        public int Id { get; set; }
        public string RequestType { get; set; }
        public string RequestTypeAr { get; set; }
        public string LineType { get; set; }
        public string LineTypeAr { get; set; }
        public string MainRequest { get; set; }
        public string MainRequestAr { get; set; }
        public string SubRequest1 { get; set; }
        public string SubRequest1Ar { get; set; }
        public string SubRequest2 { get; set; }
        public string SubRequest2Ar { get; set; }
    }
}
