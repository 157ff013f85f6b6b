/*
 * Tries to delete the files directly inside a given folder, and on any failure logs the message
 * instead of rethrowing it.
 */
using TorroRex.Services.Base;
using System;
using System.IO;
using TorroRex.Services.Services.Contracts;
using Serilog;

namespace TorroRex.Services.Services
{
    public class BillFilesSettingsService : BaseService , IBillFilesSettingsService
    {
        public BillFilesSettingsService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        public void DeleteAllBillFiles(string path)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(path);
                // Only top-level files are listed, so subfolders and their contents are kept.
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
            }
            catch (Exception e)
            {
                // An exception stops the loop, so any files after the failing one remain.
                Log.Information("error while free Bill Folder " + e.Message);
                Log.Error(e.Message);
            }

        }

    }
}
