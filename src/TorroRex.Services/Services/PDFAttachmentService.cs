/*
 * Downloads a remote file into a local billing attachments folder under the entry assembly's
 * directory and gives it a new GUID name. It then copies the file over SFTP to each configured
 * remote server that is not this machine, and returns a public URL built from the backend base
 * address. DownloadPdfFile drives the sequence. UploadToParallelServers filters the hosts and
 * calls SftpUpload once per host in turn, which builds its connection from MakeConfig and the
 * remote path from CreateUnixPath. One in-memory stream is shared by all uploads and rewound
 * before each copy.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TorroRex.Common;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using Renci.SshNet;

namespace TorroRex.Services.Services
{
    public class PDFAttachmentService : BaseService, IPDFAttachmentService
    {
        public PDFAttachmentService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Only the extension of fileName is kept, so "invoice.pdf" becomes a new GUID followed by
        /// ".pdf" and the caller's name never reaches disk or the URL. The download finishes before
        /// the file is reopened and read into memory. The returned URL uses the same "billing"
        /// subfolder name as the upload.
        /// </summary>
        public async Task<string> DownloadPdfFile(string fileName, string remoteUri)
        {
            string directory = Path.Combine(DirectoryBase(), General.AttachmentsDirectory, "billing");
            fileName = Guid.NewGuid().ToString() + Path.GetExtension(fileName);
            CreateIfMissing(directory);
            string localPath = Path.Combine(directory, fileName);

            // This is a process-wide setting, so it also applies to later
            // ServicePointManager-based connections made elsewhere in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            using (WebClient webClient = new WebClient())
            {
                var uri = new Uri(remoteUri);
                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCallback);
                webClient.DownloadFile(uri, localPath);
            }
            using (FileStream fileStream = File.OpenRead(localPath))
            {
                // The buffer is sized to the file length and filled directly, so the stream's
                // position stays at 0.
                MemoryStream ms = new MemoryStream();
                ms.SetLength(fileStream.Length);
                fileStream.Read(ms.GetBuffer(), 0, (int)fileStream.Length);
                await UploadToParallelServers(ms, "billing", fileName);
            }
            return FormUrl("billing", fileName);
        }
             
        private string DirectoryBase()
        {
            return Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
        }
        /// <summary>
        /// A cancelled transfer is only logged as a warning. On error it logs and throws with the
        /// inner exception's message, which is null when the error has no inner exception.
        /// </summary>
        private void DownloadFileCallback(Object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                _logger.LogWarning("Download File Operation is Cancelled ");
            }
            if (e.Error != null)
            {
                _logger.LogError(e.Error,"Error during Download File: ");
                throw new KSAException(KSAExceptionCode.DownloadFile, e.Error?.InnerException?.Message);

            }
        }

        private async Task UploadToParallelServers(MemoryStream ms, string directory, string fileName)
        {
            // RemoteServers is a comma-separated list of entries, each parsed by
            // IPAddressWithPort. An empty setting splits into one empty element, which is treated
            // like null and skips uploading.
            var hosts = General.RemoteServers?.Split(",");
            if (hosts == null || (hosts.Count() == 1 && string.IsNullOrEmpty(hosts[0])))
            {
                return;
            }
            var ipConfigs = hosts.Select(t => new IPAddressWithPort(t)).ToList();
            var currentMachineAddresses = IPAddressHelper.GetCurrentMachineIPs();
            // Entries whose IP belongs to this machine are dropped, so the file is not sent back
            // to the server that already wrote it locally.
            ipConfigs.RemoveAll(ip => currentMachineAddresses.Contains(ip.IP));
            _logger.LogInformation("Image upload will be done to these servers: {servers}", string.Join(" ", ipConfigs.Select(t => t.IP)));
            if (!ipConfigs.Any())
            {
                return;
            }
            // Uploads run one host at a time; the first failing host throws, and the remaining
            // hosts are not attempted.
            foreach (var ip in ipConfigs)
            {
                await SftpUpload(ip, ms, directory, fileName);
            }
        }
        private ConnectionInfo MakeConfig(IPAddressWithPort host)
        {
            return new ConnectionInfo(host.IP.ToString(),
                    host.Port,
                    _config.Sftp.Username,
                    new AuthenticationMethod[]{
                        new PasswordAuthenticationMethod(_config.Sftp.Username,_config.Sftp.Password)
                    }   
               );
        }
        
        /// <summary>
        /// Connection and transfer failures are logged and rethrown as SFTPUploadFailed with the
        /// original message. The inner finally disconnects and the outer finally disposes the
        /// client, whether or not the upload succeeded.
        /// </summary>
        private async Task SftpUpload(IPAddressWithPort ip, MemoryStream input, string directory, string fileName)
        {
            _logger.LogInformation("SFTP Client created for IP: {ip}", ip.IP);
            var client = new SftpClient(MakeConfig(ip));
            try
            {
                try
                {
                    // Sets a five-minute limit for each SFTP operation. A failure while setting it
                    // is only logged, and the upload goes on with the client's default.
                    client.OperationTimeout = new TimeSpan(0, 5, 0);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error during timeSpan: ");

                }
                try
                {
                    client.Connect();
                    _logger.LogInformation("SFTP Client connected to IP: {ip}", ip.IP);
                    var remoteFileName = CreateUnixPath(directory, fileName);
                    _logger.LogInformation("Path to file: {path}", remoteFileName);
                    using (var sftpStream = client.Create(remoteFileName))//Return System.IO.Stream Class
                    {
                        client.ChangeDirectory(CreateUnixPath(directory));
                        client.ChangePermissions(remoteFileName, 666);
                        // The rewind is needed because CopyToAsync leaves the position at the end.
                        // Without it, the second and later hosts would receive empty files.
                        input.Seek(0, System.IO.SeekOrigin.Begin);
                        _logger.LogInformation("Input stream size {size} and position {pos} ", input?.Length, input?.Position);

                        await input.CopyToAsync(sftpStream);
                        _logger.LogInformation("Sftp stream size {size} and position {pos} ", sftpStream?.Length, sftpStream?.Position);
                    }

                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error during attachment sftp upload: ");
                    throw new KSAException(KSAExceptionCode.Attachment.SFTPUploadFailed, e.Message);
                }
                finally
                {
                    _logger.LogInformation("SFTP client disconnected");
                    client.Disconnect();
                }

            }
            finally
            {
                client?.Dispose();
            }
        }
        /// <summary>
        /// Builds an absolute remote path with forward slashes. For example, base "files",
        /// directory "billing" and file "a.pdf" give "/files/billing/a.pdf", with any backslashes
        /// from Path.Combine converted. With no file name it returns the directory path.
        /// </summary>
        private string CreateUnixPath(string directory, string fileName = null)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return "/" + Path.Combine(General.RemoteAttachmentBase, directory).Replace("\\", "/");
            }
            else
            {
                return "/" + Path.Combine(General.RemoteAttachmentBase, directory, fileName).Replace("\\", "/");
            }

        }
        private string FormUrl(string directory, string fileName)
        {
            // Only the directory part has backslashes converted; the file name is appended as is.
            return General.BackendUrl + "/" + General.AttachmentsDirectory + "/" + directory.Replace("\\", "/") + "/" + fileName;

        }
        private void CreateIfMissing(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

        }

    }
}
