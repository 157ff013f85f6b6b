/*
 * Same fields as the create request, plus the Id of the unit to update.
 */
namespace TorroRex.Entities.API.Models.MeasureUnitModels
{
    public class UpdateMeasureUnitRequest : CreateMeasureUnitRequest
    {
        public int Id { get; set; }
    }
}
