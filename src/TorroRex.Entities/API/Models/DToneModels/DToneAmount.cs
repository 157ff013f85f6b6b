/*
 * An amount with its unit string, in snake_case names.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class DToneAmount
    {
        public decimal amount { get; set; }
        public string unit { get; set; }
    }
}
