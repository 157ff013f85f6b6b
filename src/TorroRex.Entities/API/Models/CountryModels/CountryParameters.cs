/*
 * Country list query parameters: optional deleted flag plus English and Arabic names on top of
 * WebParameters.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.Models.CountryModels
{
    public class CountryParameters : WebParameters
    {
        public bool? IsDeleted { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}
