namespace TorroRex.Entities.API.Models.EtisalModels.CreateTT
{
    public class CreateRefundTroubleTicket
    {
    }
}
