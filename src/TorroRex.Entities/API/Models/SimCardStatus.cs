/*
 * Reports, as a single flag, whether a SIM card exists.
 */
namespace TorroRex.Entities.API.Models
{
    public class SimCardStatus
    {
        public bool IsExist { get; set; }
    }
}
