/*
 * Paged trouble ticket list query: tickets accepted between two dates, with a page size and a
 * starting page number.
 */
using System;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class QueryTroubleTicketListRequest
    {
        public DateTime BeginAcceptDate { get; set; }
        public DateTime EndAcceptDate { get; set; }
        public int PageSize { get; set; }
        public int BeginPage { get; set; }
    }
}
