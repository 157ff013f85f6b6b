/*
 * Changes to a subscriber's details, keyed by phone number: spoken and written language, IMEI, and
 * a list of extra code and value properties.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class ChangeSubscriberInformation
    {
        public string PhoneNumber { get; set; }
        public string Language { get; set; }
        public string WrittenLanguage { get; set; }
        public string IMEI { get; set; }
        public List<TorroRex.Entities.API.Models.HuaweiModels.Common.SimpleProperty> AdditionalProperties { get; set; }
    }
}
