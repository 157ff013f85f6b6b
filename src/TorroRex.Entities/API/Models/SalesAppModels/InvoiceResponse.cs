namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class InvoiceResponse
    {
    }
}
