namespace TorroRex.Entities.API.Models.PromoOffersModels
{
    public class GetOffersRequest
    {
        public string Msisdn { get; set; }
    }
}
