/*
 * Declares archiving the logs under a path for a period type and length.
 */
namespace TorroRex.Services.Services.Contracts
{
    public interface IArchivingLogsService
    {
        void ArchiveLogs(string path, string periodType, int period);
    }
}
