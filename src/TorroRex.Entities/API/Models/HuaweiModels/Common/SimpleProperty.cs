/*
 * A plain code and value pair of strings.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels.Common
{
    public class SimpleProperty
    {
        public string Code { get; set; }
        public string Value { get; set; }
    }
}
