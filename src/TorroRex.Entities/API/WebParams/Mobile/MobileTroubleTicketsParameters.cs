/*
 * Trouble ticket filter that declares its own sort fields instead of deriving from WebParameters,
 * so it has no paging.
 */
using System;

namespace TorroRex.Entities.API.WebParams.Mobile
{
    public class MobileTroubleTicketsParameters
    {
        public long? Id { get; set; }
        public string Channel { get; set; }
        public string Title { get; set; }
        public string MainRequest { get; set; }
        public string RequestType { get; set; }
        public string Status { get; set; }
        public DateTime? CreationDateTimeFrom { get; set; }
        public DateTime? CreationDateTimeTo { get; set; }
        /// <summary>
        /// Sort defaults to CreationDateTime and SortDir to DESC, whereas WebParameters leaves both
        /// null.
        /// </summary>
        public string Sort { get; set; } = "CreationDateTime";
        public string SortDir { get; set; } = "DESC";
    }
}
