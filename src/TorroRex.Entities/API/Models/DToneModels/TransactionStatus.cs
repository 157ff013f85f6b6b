namespace TorroRex.Entities.API.Models.DToneModels
{
    public enum TransactionStatus
    {
        CONFIRMED,
        Length
    }
}
