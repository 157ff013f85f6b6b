/*
 * Order model that declares no members of its own.
 */
namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class BaseOrderModel
    {
    }
}
