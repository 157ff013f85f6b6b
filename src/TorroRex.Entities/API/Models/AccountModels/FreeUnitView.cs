namespace TorroRex.Entities.API.Models.AccountModels
{
    public class FreeUnitView
    {
        public string TypeId { get; set; }
        public long Division { get; set; }
        public int OrderPosition { get; set; }
    }
}
