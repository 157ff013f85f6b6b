/*
 * Links a secondary phone line to a primary client and keeps both clients' ids along with the ids
 * of their number records. The request constructor takes the secondary number and the nickname
 * from the request and the four ids from its arguments. IsDefault and IsDeleted stay false and Id
 * stays zero until they are set.
 */
using TorroRex.Entities.API.Models.SecondaryLineModels;

namespace TorroRex.Entities.Database.Models
{
    public class SecondaryLine
    {
        public int Id { get; set; }
        public string SecondaryMSISDN { get; set; }
        public int PrimaryClientId { get; set; }
        public int SecondaryClientId { get; set; }
        public bool IsDefault { get; set; }
        public int PrimaryClientMsisdnId { get; set; }
        public int SecondaryClientMsisdnId { get; set; }
        public string NickName { get; set; }
        public bool IsDeleted { get; set; }

        public SecondaryLine()
        {
        }

        public SecondaryLine(SecondaryLineRequest request, int primaryClientId, int primaryClientMsisdnId, int secondaryClientId, int secondaryClientMsisdnId)
        {
            SecondaryMSISDN = request.MSISDN;
            NickName = request.NickName;
            PrimaryClientId = primaryClientId;
            PrimaryClientMsisdnId = primaryClientMsisdnId;
            SecondaryClientId = secondaryClientId;
            SecondaryClientMsisdnId = secondaryClientMsisdnId;
        }
    }
}
