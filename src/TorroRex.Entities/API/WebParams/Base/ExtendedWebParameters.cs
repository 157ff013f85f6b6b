/*
 * Adds nothing to WebParameters; it gives the same fields another type.
 */
namespace TorroRex.Entities.API.WebParams.Base
{
    public class ExtendedWebParameters : WebParameters
    {
    }
}
