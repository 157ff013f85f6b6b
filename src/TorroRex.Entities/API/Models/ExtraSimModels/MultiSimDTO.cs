namespace TorroRex.Entities.API.Models.ExtraSimModels
{
    public class MultiSimDTO
    {
        public int FreeSimCount { get; set; }
        public decimal ExtraSimPrice { get; set; }
        public decimal JuniorSimPrice { get; set; }
    }
}
