/*
 * Common base for response types, with a single Success flag.
 */
namespace TorroRex.Entities.API.Models.OTOModels.ResponseModels
{
    public class BaseOTOResponse
    {
        public bool Success { get; set; }
    }
}
