/*
 * Country reference carrying only its ISO code.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class DToneCountry
    {
        public string iso_code { get; set; }
    }
}
