namespace TorroRex.Entities.Enums
{
    public enum ValueAddedType
    {
    }
}
