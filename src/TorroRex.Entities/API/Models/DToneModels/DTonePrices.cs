/*
 * Price block holding only the retail amount.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class DTonePrices
    {
        public DToneAmount retail { get; set; }
    }
}
