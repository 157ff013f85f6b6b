/*
 * Declares two exports, each turning a named record list into a byte array.
 */
using System.Collections.Generic;

namespace TorroRex.Services.Exporting.Contracts
{
    public interface IExcelExportService
    {
        byte[] Export<T>(string name, List<T> records);
        byte[] ExportV2<T>(string name, List<T> records);
    }
}
