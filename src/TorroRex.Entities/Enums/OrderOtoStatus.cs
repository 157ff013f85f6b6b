namespace TorroRex.Entities.Enums
{
    public enum OrderOtoStatus
    {
        NEW,
        RECHARGED_SUCCESSFULLY,
        Processing,
        Completed,
        Created
    }
}
