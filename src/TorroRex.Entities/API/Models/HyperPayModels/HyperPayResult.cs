/*
 * Result made of a code string and a description string.
 */
namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public class HyperPayResult
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
