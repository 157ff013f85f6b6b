/*
 * Subscriber query input made of a phone number and two flags, one to include offers and one to
 * ask for basic information only.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class QuerySubscriberAllInformationRequest
    {
        public string PhoneNumber { get; set; }
        public bool IncludeOfferFlag { get; set; }

        public QuerySubscriberAllInformationRequest()
        {
        }

        /// <summary>
        /// IsBasicInfoOnly is not set here, so it stays false unless it is assigned afterwards.
        /// </summary>
        public QuerySubscriberAllInformationRequest(string phoneNumber, bool includeOfferFlag)
        {
            PhoneNumber = phoneNumber;
            IncludeOfferFlag = includeOfferFlag;
        }
        public bool IsBasicInfoOnly { get; set; }
    }
}
