namespace TorroRex.Entities.Enums
{
    public enum ReferralCodeStatus
    {
        Reserved = 1,
        Paid = 2
    }
}
