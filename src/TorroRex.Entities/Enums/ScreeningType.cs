namespace TorroRex.Entities.Enums
{
    public enum ScreeningType
    {
    }
}
