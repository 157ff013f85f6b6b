/*
 * Reduces a PortInRequest to its id, MSISDN and porting status for a response.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.Portability
{
    public class NumberPortingApplicationResponse
    {
        public int Id { get; set; }
        public string MSISDN { get; set; }
        public NumberPortingStatus Status { get; set; }

        /// <summary>
        /// request must not be null; the operator, MNP status, dates and order id are left out.
        /// </summary>
        public NumberPortingApplicationResponse(PortInRequest request)
        {
            Id = request.Id;
            MSISDN = request.MSISDN;
            Status = request.Status;
        }
    }
}
