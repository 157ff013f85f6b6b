/*
 * Tag query with only the shared paging, sort and search fields.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.Models.TagModels
{
    public class TagParameters : WebParameters
    {
    }
}
