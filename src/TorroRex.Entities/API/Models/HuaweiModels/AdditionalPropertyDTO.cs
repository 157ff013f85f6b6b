/*
 * A code and value pair, taking both members from SimpleProperty and adding nothing.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AdditionalPropertyDTO : Common.SimpleProperty
    {

    }
}
