namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class InvoiceRequest
    {
    }
}
