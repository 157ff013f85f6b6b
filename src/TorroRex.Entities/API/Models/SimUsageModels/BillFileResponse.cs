/*
 * Returns the path of a bill file as text.
 */
namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class BillFileResponse
    {
        public string BillFilePath { get; set; }
    }
}
