/*
 * Supplies the transport details for calls to the trouble-ticket SOAP endpoint: the client's base
 * address, a SOAP 1.2 envelope, a credentials header and a check of the reply's result code. Its
 * overriding methods plug into the flow of the base class, so a message body is wrapped by
 * ConstructEnvelopeBody, carries the header from ConstructRequestHeader, and its parsed reply goes
 * through ValidateReturnCode.
 */
using Microsoft.AspNetCore.Http;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Database.Models.XMLResponses.Common.TroubleTickets;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorroRex.Services.Base
{
    public class BaseHuaweiTroubleTicketsService : BaseHuaweiService
    {
        private const string SUCCESS_CODE = "0";

        public BaseHuaweiTroubleTicketsService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {

        }

        protected override void ModifyHttpClient(HttpClient httpClient)
        {
            // Points the client at the configured trouble-ticket URL so relative request paths
            // resolve against it.
            httpClient.BaseAddress = new Uri(SyneRenMobile.HuaweiTroubleTickets.URL);
        }

        public override string ConstructEnvelopeBody(string xmlMessage)
        {
            // The caller's XML is inserted verbatim, with no escaping, so it has to be well-formed
            // already; the ser prefix it may use is declared here.
            return
            $@"<soap:Envelope xmlns:soap=""http://www.w3.org/2003/05/soap-envelope"" xmlns:ser=""http://service.csp.huawei.com"">
                <soap:Header/>
                <soap:Body>
                    {xmlMessage}
                </soap:Body>
            </soap:Envelope>";
        }
        protected override async Task<string> ConstructRequestHeader(string language, bool isRequestedFromQueryAvailableNumbers = false)
        {
            // Nothing here is awaited, so the string is wrapped in a completed task to fit the
            // async override; only language varies per call.
            return await Task.FromResult(
            $@"<RequestHeader>
                <channelId>{SyneRenMobile.HuaweiTroubleTickets.Channel}</channelId>
                <language>{language}</language>
                <operatorId>{SyneRenMobile.HuaweiTroubleTickets.OperatorId}</operatorId>
                <tenantId>{SyneRenMobile.HuaweiTroubleTickets.TenantId}</tenantId>
                <userName>{SyneRenMobile.HuaweiTroubleTickets.UserName}</userName> 
                <password>{SyneRenMobile.HuaweiTroubleTickets.Password}</password> 
            </RequestHeader>");
        }

        protected override void ValidateReturnCode<P>(P response)
        {
            // Throws only for a BaseTroubleTicketResponseMessage whose header has a ResultCode
            // other than "0"; another response type or a missing header passes, and the error
            // carries ResultDesc.
            if ((response as BaseTroubleTicketResponseMessage)?.ResponseHeader != null &&
                (response as BaseTroubleTicketResponseMessage)?.ResponseHeader?.ResultCode != SUCCESS_CODE)
            {
                throw new KSAException(KSAExceptionCode.Huawei230010, (response as BaseTroubleTicketResponseMessage).ResponseHeader.ResultDesc);
            }
        }
    }
}
