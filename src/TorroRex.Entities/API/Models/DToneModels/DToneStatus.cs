/*
 * Status object carrying only a message string.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class DToneStatus
    {
        public string message { get; set; }
    }
}
