/*
 * Stores uploaded images, MP4 teaser videos and embed links as Attachment records, each tied to a
 * category and a language. Image and video bytes are written to a folder built from language and
 * category, below the entry assembly's directory. They are then copied by SFTP, one server after
 * another, to each configured remote server that is not the current machine. A teaser video also
 * gets a PNG thumbnail: an external process extracts it from the video's public URL, and it is
 * saved like any image. Both records are then added concurrently. Repository calls use the passed
 * unit of work when there is one, otherwise the injected repository. The Detach methods clear the
 * parent links of one language-matched attachment, and DeleteDetachedAttachments deletes the
 * repository's detached attachments from local disk and from storage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using Renci.SshNet;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Every dependency is pulled from the service provider in the constructor, and BaseService
    /// receives the same provider.
    /// </summary>
    public class AttachmentService : BaseService, IAttachmentService
    {
        #region Constants

        /// <summary>
        /// Folder names are joined below a language folder by GetDirectory; a category with no case
        /// in PickCategoryFolder falls into DEFAULT_FOLDER.
        /// </summary>
        private const string DEFAULT_FOLDER = "default";
        private const string INTEREST_FOLDER = "interest";
        private const string BENEFIT_FOLDER = "benefit";
        private const string CLIENT_FOLDER = "client";
        private const string CAROUSEL_FOLDER = "carousel";
        private const string PRIMARY_PLAN_FOLDER = "primaryPlan";
        private const string SECONDARY_PLAN_FOLDER = "secondaryPlan";
        private const string PLAN_CATEGORY_FOLDER = "planCategory";
        private const string PRODUCT_FOLDER = "product";

        /// <summary>
        /// MP4_EXTENSION is appended to saved video names and also stored as the video record's
        /// extension; PNG_EXTENSION plays the same role for teaser thumbnails.
        /// </summary>
        private const string MP4_EXTENSION = ".mp4";
        private const string JPEG_EXTENSION = ".jpeg";
        private const string PNG_EXTENSION = ".png";
        /// <summary>
        /// Expected width:height per category in lowest terms, compared by ValidateImageRatio with
        /// the GCD-reduced pixel size; for example 1800x1000 reduces by 200 to (9, 5) and passes
        /// CarouselNews. A category missing from the dictionary makes the indexer throw
        /// KeyNotFoundException, while a null entry would skip the check.
        /// </summary>
        private static readonly Dictionary<AttachmentCategory, (int, int)?> _imageRatios = new Dictionary<AttachmentCategory, (int, int)?>()
        {
            [AttachmentCategory.CarouselNews] = (9, 5), //ultrawide
            [AttachmentCategory.CarouselCommunity] = (4, 3), // 4:3
            [AttachmentCategory.CarouselEntertainment] = (4, 3), //4:3
            [AttachmentCategory.CarouselProduct] = (4, 3), //4:3
            [AttachmentCategory.CarouselWorkout] = (3, 4), //vertical
            [AttachmentCategory.Interest] = (10, 3),
            [AttachmentCategory.Carousel] = (10, 3),
        };

        #endregion

        #region Local Variables

        /// <summary>
        /// Used when a caller passes no unit of work, and always by DeleteDetachedAttachments and
        /// RemoveAllFromLocalStorage.
        /// </summary>
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly ConfigurationSettings _configurationSettings;
        private readonly ILogger<AttachmentService> _logger;

        #endregion
        #region Misc

        /// <summary>
        /// IsMP4 compares the upload's bytes 4 to 7 with the first four entries of this array; the
        /// later entries take no part in the check.
        /// </summary>
        private readonly byte[] MP4_BYTES = new byte[] { 102, 116, 121, 112, 105, 115, 111, 109 };

        #endregion

        #region Constructors

        public AttachmentService(IServiceProvider services) : base(services)
        {
            _attachmentRepository = services.GetAttachmentRepository();
            _configurationSettings = services.GetConfigurationSettings().Value;
            _logger = services.GetRequiredService<ILogger<AttachmentService>>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Only JPEG and PNG are accepted; the bytes are decoded, re-saved locally and pushed to
        /// the remote servers before the record is added, so a failed Add leaves the files in
        /// place.
        /// </summary>
        public async Task<Attachment> CreateAttachment(byte[] image, AttachmentCategory category, int? userId, ServiceLanguage language, IUnitOfWork uow = null, OrientationType? orientation = null)
        {
            // Format detection decodes the whole image once per check, so a PNG is decoded twice
            // before it is accepted.
            ImageFormat extension = null;
            if (IsJPG(image))
                extension = ImageFormat.Jpeg;
            else if (IsPNG(image))
                extension = ImageFormat.Png;

            // Null here covers unknown formats and also null, empty or corrupt data, because IsJPG
            // and IsPNG turn every decode exception into false.
            if (extension != null)
            {
                var directory = GetDirectory(category, language);

                var fileInformation = await SaveFile(image, extension, directory);

                // extension.ToString() stores the ImageFormat name, such as "Jpeg" or "Png", not a
                // dotted file extension like the video and thumbnail records use.
                var attachment = new Attachment(fileInformation.Name, fileInformation.Guid, extension.ToString(), fileInformation.Url, category, language, orientation)
                {
                    UploadedFileType = AttachmentFileType.Image
                };

                return await GetAttachmentRepository(uow).Add(attachment, userId);
            }
            else
                throw new KSAException(KSAExceptionCode.Upload.UploadFailed);
        }

        /// <summary>
        /// The order matters: the video is written and uploaded first, the thumbnail is extracted
        /// from its public URL, and only then are both records added, so nothing is persisted if
        /// any earlier step throws.
        /// </summary>
        public async Task<TeaserVideoAttachmentModel> CreateTeaserVideoAttachments(byte[] video, int? userId, ServiceLanguage language, IUnitOfWork uow = null)
        {
            const AttachmentCategory category = AttachmentCategory.TeaserVideo;

            // The null check comes first so the caller gets FileNotProvided rather than the
            // FileTypeNotSupported that IsMP4 would report for null.
            if (video == null)
                throw new KSAException(KSAExceptionCode.Upload.FileNotProvided);

            if (!IsMP4(video))
                throw new KSAException(KSAExceptionCode.Upload.FileTypeNotSupported);

            var videoAttachment = await CreateVideoAttachment(video, language, category);

            // The thumbnail is extracted from FileUrl, the URL built by FormUrl, so the video must
            // already be reachable through BackendUrl; the local copy is not read.
            var thumbnail = await CreateTeaserThumbnailForVideo(videoAttachment.FileUrl, language);
            // The thumbnail record is rebuilt from the Guid alone, so its file name and URL match
            // the saved file only while this method and SaveFile name files the same way.
            var thumbnailAttachment = CreateTeaserThumbnailAttachment(thumbnail, language);

            // Both Adds start before either is awaited and run against the same repository
            // instance; Task.WhenAll keeps argument order, so index 0 is the video and index 1 the
            // thumbnail.
            var createVideoTask = GetAttachmentRepository(uow).Add(videoAttachment, userId);
            var createThumbnailTask = GetAttachmentRepository(uow).Add(thumbnailAttachment, userId);

            var attachments = await Task.WhenAll(createVideoTask, createThumbnailTask);

            var videoAttachmentModel = TeaserVideoAttachmentModel.FromAttachment(attachments[0]);
            videoAttachmentModel.Thumbnail = attachments[1];

            return videoAttachmentModel;
        }
        /// <summary>
        /// Local files are removed first, then all the records in one repository call; see
        /// RemoveAllFromLocalStorage.
        /// </summary>
        public async Task DeleteDetachedAttachments()
        {
            var attachments = await _attachmentRepository.GetDetachedAttachments();

            await RemoveAllFromLocalStorage(attachments);
        }

        #endregion

        /// <summary>
        /// The path is rebuilt from the record's category and language, not from its stored URL. A
        /// missing file is skipped silently, which also covers WebView records, whose FileName is a
        /// bare Guid with no file behind it.
        /// </summary>
        private void RemoveFromLocalStorage(Attachment attachment)
        {
            string directory = GetDirectory(attachment.Category, attachment.FileLanguage);

            var fileUrlLocalPath = Path.Combine(DirectoryBase(), _configurationSettings.General.AttachmentsDirectory, directory, attachment.FileName);

            if (!File.Exists(fileUrlLocalPath))
                return;

            File.Delete(fileUrlLocalPath);
        }

        #region Private methods

        #region Attachment Parent Delete

        /// <summary>
        /// Each Detach method follows one pattern: load the parent's attachments, take the first
        /// with the requested language, call DetachIds and persist. A null or empty result, or no
        /// match, returns without change, and the file on disk is not touched.
        /// </summary>
        public async Task DetachInterestAttachments(int interestId, ServiceLanguage serviceLanguage, IUnitOfWork uow = null)
        {
            var interestAttachments = await GetAttachmentRepository(uow).GetInterestImages(interestId);

            // Only the first language match is detached; any further attachments in the same
            // language stay linked.
            var attachmentToUpdate = interestAttachments?.Where(x => x.FileLanguage == serviceLanguage).FirstOrDefault();
            if (attachmentToUpdate == null)
                return;

            attachmentToUpdate.DetachIds();
            await GetAttachmentRepository(uow).Update(attachmentToUpdate);
        }

        public async Task DetachPrimaryPlanAttachments(int entityId, ServiceLanguage serviceLanguage, AttachmentCategory category, IUnitOfWork uow = null)
        {
            var entityAttachments = await GetAttachmentRepository(uow).GetPrimaryPlanImages(entityId, category);

            var attachmentToUpdate = entityAttachments?.Where(x => x.FileLanguage == serviceLanguage).FirstOrDefault();
            if (attachmentToUpdate == null)
                return;

            attachmentToUpdate.DetachIds();
            await GetAttachmentRepository(uow).Update(attachmentToUpdate);
        }

        /// <summary>
        /// Unlike its siblings, this one returns the detached attachment, or null when nothing
        /// matched, so the caller can act on it.
        /// </summary>
        public async Task<Attachment> DetachEntertainmentAttachments(int entityId, ServiceLanguage serviceLanguage, AttachmentCategory category, IUnitOfWork uow = null)
        {
            var entityAttachments = await GetAttachmentRepository(uow).GetEntertainmentImages(entityId, category);

            var attachmentToUpdate = entityAttachments?.Where(x => x.FileLanguage == serviceLanguage).FirstOrDefault();
            if (attachmentToUpdate == null)
                return null;

            attachmentToUpdate.DetachIds();
            await GetAttachmentRepository(uow).Update(attachmentToUpdate);
            return attachmentToUpdate;
        }

        public async Task DetachSecondaryPlanAttachments(int entityId, ServiceLanguage serviceLanguage, AttachmentCategory category, IUnitOfWork uow = null)
        {
            var entityAttachments = await GetAttachmentRepository(uow).GetSecondaryPlanImages(entityId, category);

            var attachmentToUpdate = entityAttachments?.Where(x => x.FileLanguage == serviceLanguage).FirstOrDefault();
            if (attachmentToUpdate == null)
                return;

            attachmentToUpdate.DetachIds();
            await GetAttachmentRepository(uow).Update(attachmentToUpdate);
        }

        public async Task DetachPlanCategoryAttachments(int entityId, ServiceLanguage serviceLanguage, AttachmentCategory category, IUnitOfWork uow = null)
        {
            var entityAttachments = await GetAttachmentRepository(uow).GetPlanCategoryImages(entityId, category);

            var attachmentToUpdate = entityAttachments?.Where(x => x.FileLanguage == serviceLanguage).FirstOrDefault();
            if (attachmentToUpdate == null)
                return;

            attachmentToUpdate.DetachIds();
            await GetAttachmentRepository(uow).Update(attachmentToUpdate);
        }

        public async Task DetachCarouselEntityAttachments(int entityId, ServiceLanguage serviceLanguage, AttachmentCategory category, IUnitOfWork uow = null)
        {
            var entityAttachments = await GetAttachmentRepository(uow).GetCarouselImages(entityId, category);

            var attachmentToUpdate = entityAttachments?.Where(x => x.FileLanguage == serviceLanguage).FirstOrDefault();
            if (attachmentToUpdate == null)
                return;

            attachmentToUpdate.DetachIds();
            await GetAttachmentRepository(uow).Update(attachmentToUpdate);
        }

        #endregion

        #region Web View

        /// <summary>
        /// No file is stored: the record only keeps the given URL, after checks on the URL and on
        /// the category.
        /// </summary>
        public async Task<Attachment> CreateWebViewAttachment(AttachmentWebViewSendModel attachment, int? userId, IUnitOfWork uow = null)
        {
            // The URL must be absolute, use https and have exactly this host (case-insensitive),
            // and "embed" must appear anywhere in the string, query included; anything else is
            // FileTypeNotSupported with a hint message.
            if (!Uri.TryCreate(attachment.Url, UriKind.Absolute, out var webViewUri) || webViewUri.Scheme != Uri.UriSchemeHttps
                || !string.Equals(webViewUri.Host, "www.videos.example", StringComparison.OrdinalIgnoreCase) || !attachment.Url.Contains("embed"))
                throw new KSAException(KSAExceptionCode.Upload.FileTypeNotSupported, "Please check if a video link is correct and it's linking to embed url of video", false);

            // Only four carousel categories accept web views; CarouselCommunity and every other
            // category are rejected with UploadFailed.
            if (attachment.Category != AttachmentCategory.CarouselNews && attachment.Category != AttachmentCategory.CarouselProduct
                && attachment.Category != AttachmentCategory.CarouselWorkout && attachment.Category != AttachmentCategory.CarouselEntertainment)
                throw new KSAException(KSAExceptionCode.Upload.UploadFailed);

            // One new Guid serves as both file name and id; the extension is empty and the URL is
            // stored exactly as given.
            Guid guid = Guid.NewGuid();

            var attachment2Save = new Attachment(guid.ToString(), guid, string.Empty, attachment.Url, attachment.Category, attachment.Language)
            {
                UploadedFileType = AttachmentFileType.WebView
            };

            return await GetAttachmentRepository(uow).Add(attachment2Save, userId);
        }

        #endregion

        #region Video Handling

        /// <summary>
        /// Writes and uploads the video but does not add the record; CreateTeaserVideoAttachments
        /// adds it after the thumbnail exists.
        /// </summary>
        private async Task<Attachment> CreateVideoAttachment(byte[] video, ServiceLanguage language, AttachmentCategory category)
        {
            string extension = MP4_EXTENSION;

            var directory = GetDirectory(category, language);

            var fileInformation = await SaveVideoFile(video, directory);

            return new Attachment(fileInformation.Name, fileInformation.Guid, extension, fileInformation.Url, category, language)
            {
                UploadedFileType = AttachmentFileType.Video
            };
        }

        /// <summary>
        /// Builds an unsaved record for a thumbnail already saved by UploadThumbnail, reusing its
        /// Guid; the name becomes the Guid plus ".png".
        /// </summary>
        private Attachment CreateTeaserThumbnailAttachment(Guid guid, ServiceLanguage language)
        {
            string extension = PNG_EXTENSION;
            string directory = GetDirectory(AttachmentCategory.VideoThumbnail, language);
            string fileName = guid.ToString() + extension;
            string url = FormUrl(directory, fileName.ToString());

            return new Attachment(fileName, guid, extension, url, AttachmentCategory.VideoThumbnail, language)
            {
                UploadedFileType = AttachmentFileType.Image
            };

        }

        /// <summary>
        /// Every file is deleted before the single repository Delete, so an exception from
        /// File.Delete leaves all the records in place.
        /// </summary>
        private async Task RemoveAllFromLocalStorage(IEnumerable<Attachment> attachments)
        {
            foreach (var attachment in attachments)
            {
                RemoveFromLocalStorage(attachment);
            }
            await _attachmentRepository.Delete(attachments);
        }

        /// <summary>
        /// The image is decoded and re-saved in the requested format under a fresh Guid name. The
        /// remote servers, however, get the original bytes from ms, not the re-encoded file, so
        /// local and remote copies can differ byte for byte.
        /// </summary>
        private async Task<SavedFileInformationModel> SaveFile(byte[] imageBytes, ImageFormat extension, string directory)
        {
            using (var ms = new MemoryStream(imageBytes))
            {
                var image = Image.FromStream(ms);
                var fileGuid = Guid.NewGuid();
                // The local path is entry-assembly directory / AttachmentsDirectory / language
                // folder / category folder / Guid, with the extension appended on the next line;
                // the folders must already exist for the save to succeed.
                var fileLocalPath = Path.Combine(DirectoryBase(), _configurationSettings.General.AttachmentsDirectory, directory, fileGuid.ToString());
                fileLocalPath = extension.AppendTo(fileLocalPath);
                image.Save(fileLocalPath, extension);

                var fileName = extension.AppendTo(fileGuid.ToString());
                // Image.FromStream has read ms, but SftpUpload seeks it back to 0 before copying,
                // so its position here does not matter.
                await UploadToParallelServers(ms, directory, fileName);
                return new SavedFileInformationModel(fileGuid, fileName, FormUrl(directory, fileName));
            }
        }

        /// <summary>
        /// Videos are copied byte for byte with no decoding; the name is the Guid plus ".mp4".
        /// </summary>
        private async Task<SavedFileInformationModel> SaveVideoFile(byte[] videoBytes, string directory)
        {
            using (var ms = new MemoryStream(videoBytes))
            {
                var fileGuid = Guid.NewGuid();
                var fileLocalPath = Path.Combine(DirectoryBase(), _configurationSettings.General.AttachmentsDirectory, directory, fileGuid.ToString());
                fileLocalPath = MP4_EXTENSION.AppendTo(fileLocalPath);

                using (var fs = File.Open(fileLocalPath, FileMode.Create, FileAccess.Write))
                {
                    // The copy leaves ms at its end, and SftpUpload rewinds it for each server.
                    await ms.CopyToAsync(fs);
                }

                var fileNameWithExtension = MP4_EXTENSION.AppendTo(fileGuid.ToString());
                await UploadToParallelServers(ms, directory, fileNameWithExtension);
                return new SavedFileInformationModel(fileGuid, fileNameWithExtension, FormUrl(directory, fileNameWithExtension));
            }
        }

        /// <summary>
        /// Every carousel variant, teaser video and video thumbnail shares BENEFIT_FOLDER, while
        /// plain Carousel has its own folder; the same mapping is used when saving and when
        /// deleting.
        /// </summary>
        private string PickCategoryFolder(AttachmentCategory category)
        {
            switch (category)
            {
                case AttachmentCategory.Interest:
                    return INTEREST_FOLDER;
                case AttachmentCategory.Carousel:
                    return CAROUSEL_FOLDER;
                case AttachmentCategory.Plan:
                    return PRIMARY_PLAN_FOLDER;
                case AttachmentCategory.PlanEntertainment:
                    return SECONDARY_PLAN_FOLDER;
                case AttachmentCategory.PlanCategory:
                    return PLAN_CATEGORY_FOLDER;
                case AttachmentCategory.Product:
                    return PRODUCT_FOLDER;
                case AttachmentCategory.CarouselNews:
                case AttachmentCategory.CarouselCommunity:
                case AttachmentCategory.CarouselEntertainment:
                case AttachmentCategory.CarouselProduct:
                case AttachmentCategory.CarouselWorkout:
                case AttachmentCategory.TeaserVideo:
                case AttachmentCategory.VideoThumbnail:
                    return BENEFIT_FOLDER;
                default:
                    return DEFAULT_FOLDER;
            }
        }
        /// <summary>
        /// The folder name is the enum value's description; any language other than English or
        /// Arabic falls back to the English folder.
        /// </summary>
        private string PickLanguageFolder(ServiceLanguage language)
        {
            switch (language)
            {
                case ServiceLanguage.English:
                    return EnumExtensions.GetDescription(ServiceLanguage.English);
                case ServiceLanguage.Arabic:
                    return EnumExtensions.GetDescription(ServiceLanguage.Arabic);
                default:
                    return EnumExtensions.GetDescription(ServiceLanguage.English);
            }
        }

        /// <summary>
        /// Returns a relative path such as &lt;Arabic description&gt;/interest, joined with the
        /// platform separator; FormUrl and CreateUnixPath swap backslashes for forward slashes.
        /// </summary>
        private string GetDirectory(AttachmentCategory category, ServiceLanguage language)
        {
            string languageFolderAppendine = PickLanguageFolder(language);

            string categoryFolderAppendine = PickCategoryFolder(category);

            return Path.Combine(languageFolderAppendine, categoryFolderAppendine);
        }

        /// <summary>
        /// Any exception, for example from null, empty or non-image data, is reported as false
        /// instead of being raised.
        /// </summary>
        private bool IsJPG(byte[] fileData)
        {
            try
            {
                using (var ms = new MemoryStream(fileData))
                {
                    var image = Image.FromStream(ms);
                    if (ImageFormat.Jpeg.Equals(image.RawFormat))
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        private bool IsPNG(byte[] fileData)
        {
            try
            {
                using (var ms = new MemoryStream(fileData))
                {
                    var image = Image.FromStream(ms);
                    if (ImageFormat.Png.Equals(image.RawFormat))
                        return true;
                    else
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only bytes 4 to 7 are checked; data shorter than 8 bytes throws IndexOutOfRangeException
        /// inside the try and is reported as false.
        /// </summary>
        private bool IsMP4(byte[] file)
        {
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    if (file[i + 4] != MP4_BYTES[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Requires an exact reduced match: 1920x1080 reduces to (16, 9) and is rejected for
        /// CarouselNews (9, 5), but 900x500 passes. The message carries the expected ratio.
        /// </summary>
        private void ValidateImageRatio(byte[] imageData, AttachmentCategory attachmentCategory)
        {
            using (var ms = new MemoryStream(imageData))
            {
                using var image = Image.FromStream(ms);

                var gcd = GreatestCommonDivisor(image.Width, image.Height);
                var actualRatio = (image.Width / gcd, image.Height / gcd);

                var definedRatio = _imageRatios[attachmentCategory];
                if (definedRatio.HasValue)
                {
                    if (definedRatio.Value.Item2 != actualRatio.Item2 || definedRatio.Value.Item1 != actualRatio.Item1)
                    {
                        throw new KSAException(KSAExceptionCode.Upload.InvalidImageRatio, $" Should be {definedRatio.Value.Item1}:{definedRatio.Value.Item2}", false);
                    }
                }
            }
        }

        /// <summary>
        /// Euclid's algorithm by remainders. For (1800, 1000) the pairs go (1000, 800), (800, 200),
        /// (200, 0), so it returns 200.
        /// </summary>
        private static int GreatestCommonDivisor(int width, int height)
        {
            while (height != 0)
            {
                var temp = width % height;
                width = height;
                height = temp;
            }
            return width;
        }

        /// <summary>
        /// Runs an executable from a Video subfolder of the executing assembly's directory, joined
        /// with a hard-coded backslash. It seeks to one second and writes one frame to imagePath;
        /// -y lets it overwrite the empty temp file that already exists there.
        /// </summary>
        private void ExtractThumbnail(string videoUrl, string imagePath)
        {
            try
            {
                using (Process P = new Process())
                {
                    P.StartInfo.UseShellExecute = false;
                    P.StartInfo.FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Video\\ffmpeg.exe";
                    P.StartInfo.Arguments = $"-y -i \"{videoUrl}\" -ss 00:00:01.000 -vframes 1 \"{imagePath}\" ";
                    P.StartInfo.CreateNoWindow = true;
                    P.Start();
                    // WaitForExit has no timeout, so the request waits as long as the extraction
                    // runs.
                    P.WaitForExit();
                }
            }
            catch (Exception e)
            {
                // Failures to start or wait on the process are wrapped as ThumbnailCreationFailed
                // with the original message.
                throw new KSAException(KSAExceptionCode.Upload.ThumbnailCreationFailed, e.Message, false);
            }
        }

        /// <summary>
        /// GetTempFileName creates an empty .tmp file, which is renamed to .png so the output path
        /// carries the PNG extension. The frame is extracted into it and saved through SaveFile,
        /// and the temp file is deleted after a successful upload.
        /// </summary>
        private async Task<Guid> CreateTeaserThumbnailForVideo(string videoUrl, ServiceLanguage language)
        {
            string extension = PNG_EXTENSION;

            var tmpImagePath = Path.GetTempFileName();
            var tempImagePath = Path.ChangeExtension(tmpImagePath, extension);
            new FileInfo(tmpImagePath).MoveTo(tempImagePath);
            ExtractThumbnail(videoUrl, tempImagePath);

            var folder = GetDirectory(AttachmentCategory.VideoThumbnail, language);

            var thumbnail = await UploadThumbnail(extension, folder, tempImagePath);
            File.Delete(tempImagePath);
            return thumbnail;
        }

        /// <summary>
        /// Reads the extracted frame into memory and passes it through SaveFile as PNG, so the
        /// thumbnail gets a new Guid, a local copy and the remote uploads just as an uploaded image
        /// does.
        /// </summary>
        private async Task<Guid> UploadThumbnail(string imageExtension, string folder, string tempImagePath)
        {
            byte[] bytes = null;

            using (var stream = new FileStream(tempImagePath, FileMode.Open))
            using (var memoryStream = new MemoryStream())
            {
                await stream.CopyToAsync(memoryStream);
                bytes = memoryStream.ToArray();
            }

            var fileInformation = await SaveFile(bytes, ImageFormat.Png, folder);

            return fileInformation.Guid;
        }

        #endregion
        /// <summary>
        /// Uses the unit of work's repository when one is passed, so the calls join its
        /// transaction; otherwise uses the injected repository.
        /// </summary>
        private IAttachmentRepository GetAttachmentRepository(IUnitOfWork uow)
        {
            return uow == null ? _attachmentRepository : uow.AttachmentRepository;
        }

        /// <summary>
        /// Joins BackendUrl, AttachmentsDirectory, the directory with forward slashes and the file
        /// name; for example "&lt;lang&gt;\\benefit" and "g.png" become
        /// {BackendUrl}/{AttachmentsDirectory}/&lt;lang&gt;/benefit/g.png.
        /// </summary>
        private string FormUrl(string directory, string fileName)
        {
            return _configurationSettings.General.BackendUrl + "/" + _configurationSettings.General.AttachmentsDirectory + "/" + directory.Replace(@"\", "/") + "/" + fileName;
        }

        /// <summary>
        /// Uses the entry assembly's location, while ExtractThumbnail looks for its executable next
        /// to the executing assembly.
        /// </summary>
        private string DirectoryBase()
        {
            var path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            return path;
        }

        #endregion

        #region FTP Utils

        private async Task UploadToParallelServers(MemoryStream ms, string directory, string fileName)
        {
            // RemoteServers is a comma-separated list; splitting an empty string gives one empty
            // element, so that case, like null, means no remote copies.
            string[] ips = _configurationSettings.General.RemoteServers?.Split(",");
            if (ips == null || (ips.Count() == 1 && string.IsNullOrEmpty(ips[0])))
                return;

            // Entries are parsed by IPAddressWithPort, and those matching any of this machine's
            // IPs are dropped, so a server never uploads to itself.
            var clients = ips.Select(t => new IPAddressWithPort(t)).ToList();
            var currentMachineAddresses = IPAddressHelper.GetCurrentMachineIPs();
            clients.RemoveAll(ip => currentMachineAddresses.Contains(ip.IP));
            _logger.LogInformation("Image upload will be done to these servers: {servers}", string.Join(" ", clients.Select(t => t.IP)));

            if (!clients.Any())
                return;

            // Uploads run one at a time; the first failure throws and the remaining servers get
            // nothing.
            foreach (var ipAddress in clients)
            {
                await SftpUpload(ipAddress, ms, directory, fileName);
            }

        }

        /// <summary>
        /// Password authentication with the username and password from the Sftp settings, using the
        /// port parsed for each host.
        /// </summary>
        private ConnectionInfo MakeConfig(IPAddressWithPort host) => new ConnectionInfo(host.IP.ToString(), host.Port, _configurationSettings.Sftp.Username, new[] { new PasswordAuthenticationMethod(_configurationSettings.Sftp.Username, _configurationSettings.Sftp.Password) });

        /// <summary>
        /// One connection per file per server: connect, create the file at its absolute remote
        /// path, change into its folder, set permissions, rewind the input and copy it.
        /// </summary>
        private async Task SftpUpload(IPAddressWithPort ip, MemoryStream input, string directory, string fileName)
        {
            _logger.LogInformation("SFTP Client created for IP: {ip}", ip.IP);
            using (var client = new SftpClient(MakeConfig(ip)))
            {
                try
                {
                    // The five-minute operation timeout is best effort; a failure to set it is
                    // only logged.
                    client.OperationTimeout = new System.TimeSpan(0, 5, 0);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error during timeSpan: ");
                }

                try
                {
                    client.Connect();
                    _logger.LogInformation("SFTP Client connected to IP: {ip}", ip.IP);
                    string path = CreateUnixPath(directory, fileName);
                    _logger.LogInformation("Path to file: {path}", path);
                    // Create opens the remote file, creating or truncating it, before the
                    // directory change, so the remote folders must already exist.
                    using (var sftpStream = client.Create(path))
                    {
                        var mainDirectory = CreateUnixPath(directory, null);
                        client.ChangeDirectory(mainDirectory);
                        client.ChangePermissions(path, 666);
                        // The input is rewound because FromStream or CopyToAsync, or a previous
                        // server's upload, leaves it at its end.
                        input.Seek(0, SeekOrigin.Begin);

                        _logger.LogInformation("Input stream size {size} and position {pos} ", input?.Length, input?.Position);

                        await input.CopyToAsync(sftpStream);
                        _logger.LogInformation("Sftp stream size {size} and position {pos} ", sftpStream?.Length, sftpStream?.Position);
                    }
                }
                catch(Exception e)
                {
                    _logger.LogError(e, "Error during attachment sftp upload: ");
                    throw new KSAException(KSAExceptionCode.Attachment.SFTPUploadFailed, e.Message, false);
                }
                finally
                {
                    // Disconnect runs in finally, even when Connect itself failed.
                    _logger.LogInformation("SFTP client disconnected");
                    client.Disconnect();
                }
            }
        }

        /// <summary>
        /// Joins RemoteAttachmentBase, the directory and an optional file name, swaps backslashes
        /// for forward slashes and adds a leading slash. A base of "srv/att" with
        /// "&lt;lang&gt;\\benefit" and "g.mp4" gives /srv/att/&lt;lang&gt;/benefit/g.mp4.
        /// </summary>
        private string CreateUnixPath(string directory, string fileName = null)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return $"/{Path.Combine(_configurationSettings.General.RemoteAttachmentBase, directory).Replace(@"\", "/")}";
            }
            return $"/{Path.Combine(_configurationSettings.General.RemoteAttachmentBase, directory, fileName).Replace(@"\", "/")}";
        }
        #endregion

    }
}
