/*
 * Carries the service name, person id, nationality and number used to start an activation.
 */
namespace TorroRex.Entities.API.Models.SematiModels
{
    public class InitiateActivationRequest
    {
        public string Service { get; set; }
        public string PersonId { get; set; }
        public string Nationality { get; set; }
        public string MSISDN { get; set; }
    }
}
