/*
 * Base request that carries just a number; SecondaryLineRequest extends it with a nickname.
 */
namespace TorroRex.Entities.API.Models.SecondaryLineModels
{
    public class BaseSecondaryLineRequest
    {
        public string MSISDN { get; set; }
    }
}
