namespace TorroRex.Entities.API.Models.DingModels
{
    public enum DingTransactionStatus
    {
    }
}
