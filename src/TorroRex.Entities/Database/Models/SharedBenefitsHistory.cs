/*
 * Records one sharing of benefits from a client to a transferee: the benefit type, the count, the
 * transferee's nickname and number, and the offering. Type, PhoneNumber and NickName are read-only
 * aliases of BenefitType, TransfereeMsisdn and TransfereeNickName, so they always match those
 * properties.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class SharedBenefitsHistory
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public SharedBenefitsType BenefitType { get; set; }
        public int SharedCount { get; set; }
        public string TransfereeNickName { get; set; }
        public string TransfereeMsisdn { get; set; }
        public string OfferingId { get; set; }
        public DateTime AddedDate { get; set; }
        public SharedBenefitsType Type => BenefitType;
        public string PhoneNumber => TransfereeMsisdn;
        public string NickName => TransfereeNickName;

        public SharedBenefitsHistory()
        {
        }

        public SharedBenefitsHistory(int clientId, SharedBenefitsType benefitType, int sharedCount, string transfereeNickName, string transfereeMsisdn, string offeringId)
        {
            ClientId = clientId;
            BenefitType = benefitType;
            SharedCount = sharedCount;
            TransfereeNickName = transfereeNickName;
            TransfereeMsisdn = transfereeMsisdn;
            OfferingId = offeringId;
            // This uses local time through DateTime.Now, unlike the UTC stamps in the other models
            // here, so comparing it with UTC values needs a conversion.
            AddedDate = DateTime.Now;
        }
    }
}
