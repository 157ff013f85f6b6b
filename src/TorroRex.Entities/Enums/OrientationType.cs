namespace TorroRex.Entities.Enums
{
    public enum OrientationType
    {
    }
}
