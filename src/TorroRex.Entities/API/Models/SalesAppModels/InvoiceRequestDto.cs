/*
 * Has the same invoice shape as the request, but its items use ItemDto, which has no Arabic name.
 */
namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class InvoiceRequestDto
    {
        public System.DateTime InvoiceDate { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal VATAmount { get; set; }
        public System.Collections.Generic.List<ItemDto> Items { get; set; }
    }
}
