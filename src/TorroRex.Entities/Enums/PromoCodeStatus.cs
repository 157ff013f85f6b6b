namespace TorroRex.Entities.Enums
{
    public enum PromoCodeStatus
    {
        Applied
    }
}
