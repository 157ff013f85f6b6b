/*
 * Holds three strings named Data, IV and AuthTag as plain settable properties.
 */
namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class CyperRequestData
    {
        public string Data { get; set; }
        public string IV { get; set; }
        public string AuthTag { get; set; }
    }
}
