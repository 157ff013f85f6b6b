/*
 * Store grid query with only the shared paging, sort and search fields.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class StoreGridParameters : WebParameters
    {
    }
}
