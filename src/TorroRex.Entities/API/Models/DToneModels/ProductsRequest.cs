/*
 * Product query by country code and operator, paged by Page and PerPage, with a tag string.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class ProductsRequest
    {
        public string CountryCode { get; set; }
        public long OperatorId { get; set; }
        public int Page { get; set; }
        public int PerPage { get; set; }
        public string Tag { get; set; }
    }
}
