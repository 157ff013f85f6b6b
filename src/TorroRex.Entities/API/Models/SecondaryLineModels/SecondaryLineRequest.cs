/*
 * Adds a nickname to the base request's number for a secondary line.
 */
namespace TorroRex.Entities.API.Models.SecondaryLineModels
{
    public class SecondaryLineRequest : BaseSecondaryLineRequest
    {
        public string NickName { get; set; }
    }
}
