namespace TorroRex.Entities.Enums
{
    public enum EntertainmentType
    {
    }
}
