namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class AdjustmentDTO
    {
    }
}
