/*
 * Holds only an Id; no other column is mapped here.
 */
namespace TorroRex.Entities.Database.Models
{
    public class AcquisitionPromoCodeOffers
    {
        public int Id { get; set; }
    }
}
