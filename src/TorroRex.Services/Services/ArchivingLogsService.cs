/*
 * Compresses each log file in a directory whose last write falls within a look-back window ending
 * before today. Each file goes into its own .zip beside the original, and the original is then
 * deleted. Progress and errors go to a daily-rolling Serilog file logger, which the method
 * installs as the global logger at the start of every call.
 */
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using Serilog;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace TorroRex.Services.Services
{
    public class ArchivingLogsService : BaseService, IArchivingLogsService
    {
        public ArchivingLogsService(IServiceProvider serviceProvider) : base(serviceProvider) { }


        public void ArchiveLogs(string path, string periodType, int period)
        {
            Log.Logger = new LoggerConfiguration()
              .WriteTo.File(
                _config.LogsDirectory.FilePath,
                rollingInterval: RollingInterval.Day,
                retainedFileCountLimit: 31)
              .CreateLogger();
            Log.Information("File Created....");
            try
            {
                DirectoryInfo logDir = new DirectoryInfo(path);
                Log.Information("Get Directory " + logDir.FullName);

                // Only the exact string "Months" counts in months, and any other value counts in
                // days. For example, a period of 7 run on the 10th starts at midnight on the 3rd.
                DateTime fromDate = (periodType == "Months") ? DateTime.Now.Date.AddMonths(period * -1) : DateTime.Now.Date.AddDays(period * -1);

                // Existing archives and files last written today are left alone.
                FileInfo[] fileLogs = logDir.GetFiles().Where(file =>
                file.Extension != ".zip" &&
                file.LastWriteTime >= fromDate &&
                file.LastWriteTime < DateTime.Now.Date
                ).ToArray();

                foreach (FileInfo file in fileLogs)
                {

                    // Create mode fails if a .zip with that name already exists. The exception
                    // lands in the outer catch, and the remaining files in this run are skipped.
                    using (ZipArchive zip = ZipFile.Open(file.FullName + ".zip", ZipArchiveMode.Create))
                    {
                        zip.CreateEntryFromFile(file.FullName, Path.GetFileName(file.FullName));
                        Log.Information("File archived successfully " + file.FullName);

                    }

                    // The original is deleted only after the using block has disposed the archive
                    // and finished writing it.
                    File.Delete(file.FullName);
                    Log.Information("File deleted successfully " + file.FullName);

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);

            }
        }

    }
}
