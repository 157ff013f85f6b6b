/*
 * Request body whose only field is the integer profile type used when picking an eSIM.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PickESIMBody
    {
        public int ProfileType { get; set; }
    }
}
