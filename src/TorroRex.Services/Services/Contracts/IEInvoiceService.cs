/*
 * Sets out two asynchronous invoice calls: one generates an invoice for a given client and
 * payment, and one reads a client's invoice history in a chosen service language.
 */
using TorroRex.Entities.API.Models.SalesAppModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IEInvoiceService
    {
        Task<InvoiceResponse> GenerateInvoice(InvoiceRequest invoiceRequest,int clientId, int paymentId);
        Task<InvoiceHistoryDto> GetInvoiceHistory(InvoiceHistoryParameters parameters, int clientId, ServiceLanguage language);
    }
}
