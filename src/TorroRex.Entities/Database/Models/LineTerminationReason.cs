/*
 * Termination reason text in English and Arabic.
 */
namespace TorroRex.Entities.Database.Models
{
    public class LineTerminationReason
    {
        public int Id { get; set; }
        public string ReasonEn { get; set; }
        public string ReasonAr { get; set; }
    }
}
