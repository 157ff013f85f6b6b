/*
 * Mobile offer query with only the shared paging, sort and search fields.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams.Mobile
{
    public class MobileOfferParameters : WebParameters
    {
    }
}
