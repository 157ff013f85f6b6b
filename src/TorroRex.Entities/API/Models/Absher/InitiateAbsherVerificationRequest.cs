/*
 * Carries one value, the integer ID of the order to start verification for.
 */
namespace TorroRex.Entities.API.Models.Absher
{
    public class InitiateAbsherVerificationRequest
    {
        public int OrderId { get; set; }
    }
}
