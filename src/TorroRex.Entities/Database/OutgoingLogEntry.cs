namespace TorroRex.Entities.Database
{
    public class OutgoingLogEntry
    {
    }
}
