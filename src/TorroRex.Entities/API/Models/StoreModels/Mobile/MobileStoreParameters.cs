/*
 * Paging and a city filter for the mobile store list; Page starts at 1.
 */
namespace TorroRex.Entities.API.Models.StoreModels.Mobile
{
    public class MobileStoreParameters
    {
        public int Page { get; set; } = 1;
        public int PerPage { get; set; }
        public string City { get; set; }
    }
}
