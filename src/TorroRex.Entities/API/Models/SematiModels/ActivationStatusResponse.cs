/*
 * Pairs the random value from an activation with its status, both set through the constructor.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SematiModels
{
    public class ActivationStatusResponse
    {
        public ActivationStatusResponse(string random, ActivateClientStatus status)
        {
            Random = random;
            Status = status;
        }

        public string Random { get; set; }
        public ActivateClientStatus Status { get; set; }
    }
}
