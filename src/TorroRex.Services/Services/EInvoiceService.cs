/*
 * Issues e-invoices through a remote sales-app endpoint, records them locally, and pages through
 * the stored invoice history. GenerateInvoice reshapes the caller's request so that only the first
 * item carries money, and posts it with the configured token. It then writes one transaction row,
 * plus one purchased-item row per request item, inside a serializable unit of work.
 * GetInvoiceHistory first normalises the search and date filters on the parameters object in
 * place. It then reads rows and paging totals from the transaction history view and wraps each row
 * with the configured e-invoice URL and the requested language.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.SalesAppModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;

namespace TorroRex.Services.Services
{
    public class EInvoiceService : BaseSalesAppService, IEInvoiceService
    {
        private readonly ITransactionHistoryRepository _transactionHistoryRepository;
        private readonly IItemPurchasedRepository _itemPurchasedRepository;
        /// <summary>
        /// Read source for GetInvoiceHistory, both for the listed rows and for their paging totals.
        /// </summary>
        private readonly ITransactionHistoryViewRepository _transactionHistoryViewRepository;

        public EInvoiceService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, httpContextAccessor)
        {
            _transactionHistoryRepository = serviceProvider.GetTransactionHistoryRepository();
            _transactionHistoryViewRepository = serviceProvider.GetTransactionHistoryViewRepository();
            _itemPurchasedRepository = serviceProvider.GetItemPurchasedRepository();
        }

        public async Task<InvoiceResponse> GenerateInvoice(InvoiceRequest invoiceRequest, int clientId, int paymentId)
        {
            var invoice = SetInvoiceRequest(invoiceRequest);
            Logger.LogTrace("Generate invoice request {inv}", JsonConvert.SerializeObject(invoice));
            // The remote call runs before the database transaction opens, so the invoice already
            // exists remotely whatever happens to the local writes below.
            var response = await SendPostRequest<InvoiceRequestDto, InvoiceResponse>(_config.SalesApp.GenerateEInvoice, _config.SalesApp.Token, invoice);
            using var transactionSession = new TransactionSession(_services);
            var uow = transactionSession.UnitOfWork;
            // Everything up to Commit is one unit: a failure in any Add rolls back the transaction
            // row and any item rows already added.
            uow.Begin(IsolationLevel.Serializable);

            try
            {
                // The new row is built from the remote response plus the caller's client and
                // payment ids.
                var transition = GetTransaction(response, clientId, paymentId);

                Logger.LogTrace("Transaction Object {transaction}", JsonConvert.SerializeObject(transition));

                var transcationDb = await uow.TransactionHistoryRepository.Add(transition);

                foreach (var item in invoiceRequest.Items)
                {
                    // Each item row is linked through the id returned by the transaction Add
                    // above, so this loop must follow it. Items come from the original request, so
                    // they keep their own amounts rather than the zeroed ones sent remotely.
                    await uow.ItemPurchasedRepository.Add(GetItem(item, transcationDb.TransactionId));
                }

                uow.Commit();
            }
            catch (Exception e)
            {
                // The error is logged and rolled back without being rethrown, so the caller still
                // receives the remote response returned below.
                Logger.LogTrace("EInvoice Exception {res}", JsonConvert.SerializeObject(e));
                uow.Rollback();
            }

            Logger.LogTrace("EInvoice Generated Successfully. ");
            return response;
        }

        private static InvoiceRequestDto SetInvoiceRequest(InvoiceRequest invoiceRequest)
        {
            var items = new List<ItemDto>();
            foreach (var item in invoiceRequest.Items)
            {
                // Every item keeps its name and quantity, but all of its amounts are multiplied
                // down to zero.
                items.Add(new ItemDto
                {
                    ItemName = item.ItemName,
                    Quantity = item.Quantity,
                    TotalAmount = item.TotalAmount * 0,
                    UnitPrice = item.UnitPrice * 0,
                    VAT = item.VAT * 0
                });
            }

            // The first item then carries the invoice-level totals: for TotalAmount 100 and
            // VATAmount 15 it gets TotalAmount 115, UnitPrice 100 and VAT 15, while every other
            // item stays at zero. First() throws InvalidOperationException when Items is empty.
            items.First().TotalAmount = invoiceRequest.TotalAmount + invoiceRequest.VATAmount;
            items.First().UnitPrice = invoiceRequest.TotalAmount;
            items.First().VAT = invoiceRequest.VATAmount;

            return new InvoiceRequestDto
            {
                InvoiceDate = invoiceRequest.InvoiceDate,
                Items = items,
                TotalAmount = invoiceRequest.TotalAmount,
                VATAmount = invoiceRequest.VATAmount
            };
        }

        private static TransactionHistory GetTransaction(InvoiceResponse invoiceResponse, int clientId,
            int paymentId)
        {
            return new(clientId, invoiceResponse, paymentId);
        }

        private static ItemPurchased GetItem(Item item, int transactionId)
        {
            return new(transactionId, item);
        }

        public async Task<InvoiceHistoryDto> GetInvoiceHistory(InvoiceHistoryParameters parameters, int clientId, ServiceLanguage language)
        {
            // Mutates the caller's parameters before they are logged and used as the query filter.
            SetParameters(parameters, clientId);
            Logger.LogTrace("Get invoice History {req}", JsonConvert.SerializeObject(parameters));
            var invoiceHistoryResponse = new List<InvoiceHistoryResponse>();

            var transactionHistory = await _transactionHistoryViewRepository.GetAll(parameters, clientId);
            // Page count and total count come from this separate query over the same parameters,
            // with "Id" as the column argument, not from the rows fetched above.
            var totals = await _transactionHistoryViewRepository.GetTotals<InvoiceHistoryParameters, TotalsBase>(parameters, "Id");
            var response = new InvoiceHistoryDto
            {
                CurrentPage = parameters.Page,
                PerPage = parameters.PerPage,
                TotalPages = totals.PageCount,
                Count = totals.Count,
            };
            foreach (var transaction in transactionHistory)
            {
                invoiceHistoryResponse.Add(new InvoiceHistoryResponse(transaction, _config.General.EInvoiceUrl, language));
            }

            response.AllInvoices = invoiceHistoryResponse;
            return response;
        }

        private static void SetParameters(InvoiceHistoryParameters parameters, int clientId)
        {
            // A search text that parses as a decimal, such as "250.5", also sets a total-with-VAT
            // filter of 250.5; otherwise that filter is cleared to null. The same text is copied
            // into SearchAr either way.
            var canParse = decimal.TryParse(parameters.Search, out var value);
            parameters.TotalAmountWithVat = canParse == true ? value : null;
            parameters.SearchAr = parameters.Search;
            parameters.ClientId = clientId;
            // Both bounds lose their time of day. ToDate then moves forward one day, so any time
            // on a given end day becomes midnight at the start of the following day as the upper
            // bound.
            parameters.FromDate = parameters.FromDate == null ? null : new DateTime(parameters.FromDate.Value.Year, parameters.FromDate.Value.Month, parameters.FromDate.Value.Day, 0, 0, 0);
            parameters.ToDate = parameters.ToDate == null ? null : new DateTime(parameters.ToDate.Value.Year, parameters.ToDate.Value.Month, parameters.ToDate.Value.Day, 0, 0, 0);
            if (parameters.ToDate != null)
                parameters.ToDate = parameters.ToDate.Value.AddDays(1);
        }
    }
}
