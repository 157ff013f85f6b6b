/*
 * Maps career-vacancy requests onto CareerVacancy entities, stores them through the repository and
 * returns them wrapped in CareerVacancyExtendDTO; it also turns job applications into emails. Get,
 * Update and Delete all load through GetCareerVacancyById, so an unknown id throws a not-found
 * exception before any write. SubmitApplication runs in a fixed order: request checks, CV checks
 * against the size and extension limits read from config in the constructor, a plain-text body, a
 * copy of the upload as a mail attachment, then an SMTP send to the configured career address. The
 * CV is optional: without it, validation is skipped and a null attachment is passed.
 */
using Microsoft.AspNetCore.Http;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CareerVacancyModels;
using TorroRex.Entities.API.Models.CareerVacancyModels.DTO;
using TorroRex.Entities.API.Models.CareerVacancyModels.Requests;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using Attachment = System.Net.Mail.Attachment;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class CareerVacancyService : BaseService, ICareerVacancyService
    {
        private readonly ICareerVacancyRepository _careerVacancyRepository;
        /// <summary>
        /// Filled by splitting the config value on commas only, so entries may carry spaces;
        /// ValidateCvFile trims them at comparison time. Entries need a leading dot, because
        /// Path.GetExtension returns ".pdf", not "pdf".
        /// </summary>
        private readonly List<string> _allowedFileExtensions;
        /// <summary>
        /// Worked once from config in int arithmetic, e.g. MaxFileSizeMB 5 gives 5 * 1024 * 1024 =
        /// 5,242,880 bytes, so the setting must stay under 2048 to fit.
        /// </summary>
        private int _maxFileSizeBytes;
        private readonly IEmailService _emailService;

        /// <summary>
        /// Fixed subject used for every application email.
        /// </summary>
        private readonly string DEF_SUBMI_APPLICATION_SUBJECT = "Career vacancy application";

        public CareerVacancyService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            this._careerVacancyRepository = serviceProvider.GetCareerVacancyRepository();
            this._emailService = serviceProvider.GetEmailService();
            this._allowedFileExtensions = new List<string>(_config.CareerConfig
                .AllowedFileExtensons
                .Split(','));
            this._maxFileSizeBytes = _config.CareerConfig.MaxFileSizeMB * 1024 * 1024;
        }

        public async Task<CareerVacancyExtendDTO> Create(CreateCareerVacancyRequest request, int? userId)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.CareerVacanyNullParam);
            }

            // The request is checked for null first because mapping reads its properties directly.
            var careerVacancy = GetCareerVacancyFromRequest(request);

            careerVacancy = await this._careerVacancyRepository.Add(careerVacancy, userId);

            // The DTO is built from the entity that Add returns, not the local object, so values
            // set on save appear in the result.
            return new CareerVacancyExtendDTO(careerVacancy);
        }

        public async Task Delete(int id)
        {
            var careerVacancy = await this.GetCareerVacancyById(id);
            await this._careerVacancyRepository.Delete(careerVacancy);
        }

        public async Task<CareerVacancyExtendDTO> Get(int id)
        {
            var career = await this.GetCareerVacancyById(id);

            return new CareerVacancyExtendDTO(career);
        }

        public async Task Update(UpdateCareerVacancyRequest request, int? userId)
        {
            // Loading first turns an unknown Id into the not-found exception instead of a failed
            // update.
            var careerVacancy = await this.GetCareerVacancyById(request.Id);

            // All twelve text fields are overwritten with whatever the request holds, so a request
            // that leaves a field null clears it on the stored row.
            careerVacancy.TitleEN = request.TitleEN;
            careerVacancy.TitleAR = request.TitleAR;
            careerVacancy.SubtitleEN = request.SubtitleEN;
            careerVacancy.SubtitleAR = request.SubtitleAR;
            careerVacancy.RequirementsTitleEN = request.RequirementsTitleEN;
            careerVacancy.RequirementsTitleAR = request.RequirementsTitleAR;
            careerVacancy.RequirementsDescriptionEN = request.RequirementsDescriptionEN;
            careerVacancy.RequirementsDescriptionAR = request.RequirementsDescriptionAR;
            careerVacancy.ResponsibilitiesTitleEN = request.ResponsibilitiesTitleEN;
            careerVacancy.ResponsibilitiesTitleAR = request.ResponsibilitiesTitleAR;
            careerVacancy.ResponsibilitiesDescriptionEN = request.ResponsibilitiesDescriptionEN;
            careerVacancy.ResponsibilitiesDescriptionAR = request.ResponsibilitiesDescriptionAR;

            await this._careerVacancyRepository.Update(careerVacancy, userId);
        }

        public async Task<BaseListResponse<CareerVacancyExtendDTO>> GetAll(CareerVacancyParameters parameters)
        {
            // Each entity is mapped to a DTO through Select, which runs only when BaseListResponse
            // enumerates the sequence.
            return new BaseListResponse<CareerVacancyExtendDTO>(
                (await this._careerVacancyRepository
                .GetAll(parameters, true)).Select(rd => new CareerVacancyExtendDTO(rd)));
        }

        public async Task<TotalsBase> GetCareerVacancyTotals(CareerVacancyParameters parameters)
        {
            return await this._careerVacancyRepository.GetTotals<
                CareerVacancyParameters, TotalsBase>(parameters, "Id");
        }

        public async Task SubmitApplication(SubmitApplicationRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.General.CareerVacanyNullParam);
            }
            else if (string.IsNullOrWhiteSpace(request.EmailAddress) || request.CareerVacancyId <= 0)
            {
                throw new KSAException(KSAExceptionCode.General.CareerVacanyInvalidParam);
            }

            // Validation runs before the body and attachment are built, so a bad file stops the
            // request before any email work.
            this.ValidateCvFile(request.CvFile);

            var content = this.GetSubmitCareerVacancyContent(request);
            var mailAttachment = this.GetMailAttachment(request.CvFile);

            await this._emailService.SendRawViaSmtp(_config.CareerConfig.CareerVacancyEmail,
                this.DEF_SUBMI_APPLICATION_SUBJECT, content, mailAttachment);
        }

        private CareerVacancy GetCareerVacancyFromRequest(CareerVacancyBaseModel baseModel) =>
            new CareerVacancy()
            {
                TitleEN = baseModel.TitleEN,
                TitleAR = baseModel.TitleAR,
                SubtitleEN = baseModel.SubtitleEN,
                SubtitleAR = baseModel.SubtitleAR,
                RequirementsTitleEN = baseModel.RequirementsTitleEN,
                RequirementsTitleAR = baseModel.RequirementsTitleAR,
                RequirementsDescriptionEN = baseModel.RequirementsDescriptionEN,
                RequirementsDescriptionAR = baseModel.RequirementsDescriptionAR,
                ResponsibilitiesTitleEN = baseModel.ResponsibilitiesTitleEN,
                ResponsibilitiesTitleAR = baseModel.ResponsibilitiesTitleAR,
                ResponsibilitiesDescriptionEN = baseModel.ResponsibilitiesDescriptionEN,
                ResponsibilitiesDescriptionAR = baseModel.ResponsibilitiesDescriptionAR
            };

        private async Task<CareerVacancy> GetCareerVacancyById(int id)
        {
            var careerVacancy = await this._careerVacancyRepository.Find(id);

            if (careerVacancy == null)
            {
                throw new KSAException(KSAExceptionCode.CareerVacancy.CareerVacancyNoFound);
            }

            return careerVacancy;
        }

        private void ValidateCvFile(IFormFile cvFileName)
        {
            if (cvFileName == null)
            {
                // No file is valid, since the CV is optional.
                return;
            }

            // The test is strictly greater than, so a file of exactly the limit passes.
            if (cvFileName.Length > this._maxFileSizeBytes)
            {
                throw new KSAException(KSAExceptionCode.General.MaximumFileSize,
                    $"Maximum file size is {_config.CareerConfig.MaxFileSizeMB}MB",
                    log: false);
            }

            // Validate the extension
            var extensionFile = Path.GetExtension(cvFileName.FileName);

            // Matching is trimmed and case-insensitive: "CV.PDF" yields ".PDF", which matches a
            // configured " .pdf".
            if (!this._allowedFileExtensions.Any(e => string.Equals(e.Trim(), extensionFile, StringComparison.OrdinalIgnoreCase)))
            {
                // The message lists the raw config string so the caller sees the allowed
                // extensions as configured.
                throw new KSAException(KSAExceptionCode.General.CareerVacanyInvalidCvFile,
                    $"Possible file extensions: {_config.CareerConfig.AllowedFileExtensons}",
                    log: false);
            }
        }

        private string GetSubmitCareerVacancyContent(SubmitApplicationRequest request)
        {
            // Each field goes on its own line via Environment.NewLine; null fields render as empty
            // text after their label.
            var content = $"Career Vacancy Id: {request.CareerVacancyId}{Environment.NewLine}" +
                $"Applicant Name: {request.FirstName} {request.LastName}{Environment.NewLine}";

            content += $"" +
                $"Email Address: {request.EmailAddress}{Environment.NewLine}" +
                $"Phone Number: {request.PhoneNumber}{Environment.NewLine}" +
                $"Comments: {request.Comments}";

            return content;
        }

        private Attachment GetMailAttachment(IFormFile file)
        {
            Attachment attachment = null;

            if (file == null)
            {
                return null;
            }

            // The upload is copied into a buffer and then wrapped in a new MemoryStream from
            // ToArray, because the using block disposes the first stream while the attachment's
            // stream must stay open until the email is sent.
            using (var memoryStream = new MemoryStream())
            {
                file.CopyTo(memoryStream);
                // The attachment takes the file name the client sent, extension included.
                attachment = new Attachment(new MemoryStream(memoryStream.ToArray()), file.FileName);
            }

            return attachment;
        }
    }
}
