/*
 * Store list query adding English and Arabic city filters to the shared paging fields.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class StoreParameters : WebParameters
    {
        public string CityEN { get; set; }
        public string CityAR { get; set; }
    }
}
