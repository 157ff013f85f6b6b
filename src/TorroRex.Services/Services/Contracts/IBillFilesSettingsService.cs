/*
 * Declares deleting all bill files for a given path.
 */
namespace TorroRex.Services.Services.Contracts
{
    public interface IBillFilesSettingsService
    {
        void DeleteAllBillFiles(string path);
    }
}
