namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class BenefitDTO
    {
    }
}
