namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AccountFreeUnitDTO
    {
        public string TypeId { get; set; }
        public decimal UnusedAmount { get; set; }
    }
}
