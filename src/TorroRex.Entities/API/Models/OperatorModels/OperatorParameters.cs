/*
 * Adds optional operator filters to WebParameters; nullable flags let a caller leave deleted and
 * roaming status unspecified.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.Models.OperatorModels
{
    public class OperatorParameters : WebParameters
    {
        public bool? IsDeleted { get; set; }
        public bool? IsRoaming { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
    }
}
