/*
 * A response message that adds an array of PrimaryOffering entries to BaseResponseMessage; the
 * array may be null.
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public class QueryAvailablePrimaryOfferingRspMsg : TorroRex.Entities.Database.Models.XMLResponses.Common.BaseResponseMessage
    {
        public TorroRex.Entities.API.Models.HuaweiModels.PrimaryOffering[] PrimaryOffering { get; set; }
    }
}
