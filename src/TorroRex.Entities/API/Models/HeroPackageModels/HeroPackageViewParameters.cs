/*
 * Web parameters for listing hero packages, plus an IsActive value that may be null.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.Models.HeroPackageModels
{
    public class HeroPackageViewParameters : WebParameters
    {
        public bool? IsActive { get; set; }
    }
}
