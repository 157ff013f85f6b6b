namespace TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService
{
    public class CheckEligibilityServiceRequestModel
    {
        public string PersonId { get; set; }
        public string SubscriptionType { get; set; }
        public string Nationality { get; set; }
        public string PersonTypeId { get; set; }
        public string ActionType { get; set; }
    }
}
