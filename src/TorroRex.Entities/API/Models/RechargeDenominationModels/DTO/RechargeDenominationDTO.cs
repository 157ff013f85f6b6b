namespace TorroRex.Entities.API.Models.RechargeDenominationModels.DTO
{
    public class RechargeDenominationDTO
    {
        public int Id { get; set; }
        public decimal Denomination { get; set; }
    }
}
