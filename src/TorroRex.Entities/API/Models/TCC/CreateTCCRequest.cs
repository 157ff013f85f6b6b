/*
 * Complaint creation input in which every field, Rating included, is a string, so this type
 * enforces no numeric or format rule.
 */
namespace TorroRex.Entities.API.Models.TCC
{
    public class CreateTCCRequest
    {
        public string ReporterNumber { get; set; }
        public string ReportedIdentity { get; set; }
        public string TypeOfComplaint { get; set; }
        public string OperatorTcn { get; set; }
        public string Rating { get; set; }
        public string Feedback { get; set; }
        public string ContentType { get; set; }
        public string Message { get; set; }
    }
}
