/*
 * Manages early access codes for phone numbers that are not yet registered as clients. It supports
 * admin listing, lookup, totals, update and creation, mobile request and verification, and bulk
 * import from an Excel workbook. Request, verify and add each normalize the number with
 * ToSaudiNationalNumber, reject a null result, and refuse numbers already held by a client.
 * RequestAccessCode stores a PENDING code and may send an SMS. VerifyAccessCode judges the latest
 * code for the number and records its use on success. Every failure is reported by throwing a
 * KSAException with a specific code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.EarlyAccessCodeModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// EarlyAccessCode Service Class
    /// </summary>
    public class EarlyAccessCodeService : BaseService, IEarlyAccessCodeService
    {
        private readonly ISmsService _smsService;
        private readonly IEarlyAccessCodeRepository _codeRepository;
        private readonly IClientRepository _clientRepository;

        /// <summary>
        /// Constructor for Early Access Code service. It automatically resolve the needed repositories and services.
        /// </summary>
        /// <param name="serviceProvider">Injected IServiceProvider.</param>
        public EarlyAccessCodeService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _codeRepository = serviceProvider.GetEarlyAccessCodeRepository();
            _clientRepository = serviceProvider.GetClientRepository();
            _smsService = serviceProvider.GetSmsService();
        }

        /// <summary>
        /// Get Early Access Codes list from database.
        /// </summary>
        /// <param name="parameters">Search params such as code.</param>
        /// <returns></returns>
        public async Task<BaseListResponse<EarlyAccessCodeDTO>> GetAll(EarlyAccessCodeParameters parameters)
        {
            var codes = await _codeRepository.GetAll(parameters);
            // If the repository returns null, the response is built with a null sequence rather
            // than an empty one.
            return new(codes?.Select(x => new EarlyAccessCodeDTO(x)));
        }

        /// <summary>
        /// Get an early access code by ID.
        /// </summary>
        /// <param name="id">Unique ID for the code.</param>
        /// <returns>An EarlyAccessCodeDTO or throw not found exception</returns>
        public async Task<EarlyAccessCodeDTO> Get(int id)
        {
            var code = await _codeRepository.Find(id);
            if (code == null)
            {
                // A missing code throws instead of returning null, so callers always receive a
                // DTO.
                throw new KSAException(KSAExceptionCode.EarlyAccessCode.NotFound);
            }

            return new EarlyAccessCodeDTO(code);
        }

        public async Task<TotalsBase> GetTotals(EarlyAccessCodeParameters parameters)
        {
            // Totals are computed by the repository over the same parameter type that GetAll
            // filters with.
            return await _codeRepository.GetTotals<EarlyAccessCodeParameters, TotalsBase>(parameters, "Id");
        }

        /// <summary>
        /// Update an early access code by ID.
        /// </summary>
        /// <param name="updateModel">Update Model for the early access code. It was splitted so that the Id and the phoneNumber of
        /// the early access code requester will not be altered.</param>
        /// <returns></returns>
        public async Task Update(UpdateEarlyAccessCodeModel updateModel)
        {           
            if (updateModel == null)
            {
                throw new KSAException(KSAExceptionCode.General.ModelNull);
            }

            var code = await _codeRepository.Find(updateModel.Id);
            if (code == null)
            {
                throw new KSAException(KSAExceptionCode.EarlyAccessCode.NotFound);
            }

            // Only expiry, passcode and status are copied from the model. The phone number,
            // requested date and WasUsed keep their stored values.
            code.ExpiryDate = updateModel.ExpiryDate;
            code.Passcode = updateModel.Passcode;
            code.Status = updateModel.Status;

            await _codeRepository.Update(code);
        }

        /// <summary>
        /// Request access code by phone number from mobile service.
        /// </summary>
        /// <param name="codeModel"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task RequestAccessCode(MobileEarlyAccessCodeModel codeModel, ServiceLanguage language)
        {
            if (codeModel == null)
            {
                throw new KSAException(KSAExceptionCode.General.ModelNull);
            }

            // convert number to saudi number
            var phoneNumber = codeModel.PhoneNumber.ToSaudiNationalNumber();
            // A null normalized number means the input could not be read as a valid phone number.
            if (phoneNumber == null)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidPhoneNumber);
            }
             // Check if phone number is registered for a client
            var client = await _clientRepository.GetByPhoneNumber(codeModel.PhoneNumber);
            // A number that already belongs to a client cannot request early access.
            if (client != null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientAlreadyExits);
            }

            // Check if number already requested access code
            var existingNumber = await _codeRepository.GetLatest(phoneNumber);
            // Any earlier code for the normalized number blocks a new request, so this path
            // creates at most one code per number.
            if (existingNumber != null)
            {
                throw new KSAException(KSAExceptionCode.EarlyAccessCode.AlreadyRequested);
            }

            // The expiry is three months after the request, in UTC. The passcode is left unset and
            // the status is PENDING. VerifyAccessCode accepts only ACTIVE codes with a matching
            // passcode, so this record cannot verify until Update sets both.
            var code = new EarlyAccessCode
            {
                PhoneNumber = phoneNumber,
                ExpiryDate = DateTime.UtcNow.AddMonths(3),
                RequestedDate = DateTime.UtcNow,
                Status = EarlyAccessCodeStatus.PENDING
            };
            // The record is saved before any SMS is sent, so it stays stored when SMS is disabled
            // or when Send throws.
            await _codeRepository.Add(code);

            // Message code
            string message = language == ServiceLanguage.English ? "You're on the list! We will be sending you the access code to our unusual world soon, meanwhile check out website portal.example" :
               "رمز الدخول حيوصلك قريباً لاكتشاف عالم غير العادة . خليك قريب وتابع الموقع الالكتروني portal.example";
            
            // The message is English for ServiceLanguage.English and Arabic for any other value.
            // It is sent only when the SMS setting is on.
            if (_appSettings.General.SMSSendingEnable)
            {
                await _smsService.Send(phoneNumber, message);
            }
        }

        /// <summary>
        ///  Verify access code by phone number from mobile service.
        /// </summary>
        /// <param name="passcodeModel">Model required for code verification.</param>
        public async Task<VerifyPasscodeDTO> VerifyAccessCode(MobilePasscodeModel passcodeModel)
        {
            if (passcodeModel == null)
            {
                throw new KSAException(KSAExceptionCode.General.ModelNull);
            }

            // convert number to saudi number
            var phoneNumber = passcodeModel.PhoneNumber.ToSaudiNationalNumber();
            if (phoneNumber == null)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidPhoneNumber);
            }

            // Check if phone number registered for a client
            var client = await _clientRepository.GetByPhoneNumber(passcodeModel.PhoneNumber);
            if (client != null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientAlreadyExits);
            }

            var verificationModel = new VerifyPasscodeDTO();

            // Outside production, two configured passcodes return a fixed result without reading
            // or updating any stored code. A match with EarlyAccessCode gives VALID, and a match
            // with ExpiredAccessCode gives EXPIRED. The client check above still applies.
            if (!_appSettings.General.IsProduction())
            {
                if (passcodeModel.Passcode == _appSettings.General.EarlyAccessCode)
                {
                    verificationModel.VerificationStatus = PasscodeVerificationStatus.VALID;
                    return verificationModel;
                }

                if (passcodeModel.Passcode == _appSettings.General.ExpiredAccessCode)
                {
                    verificationModel.VerificationStatus = PasscodeVerificationStatus.EXPIRED;
                    return verificationModel;
                }
            }


            // Only the latest code for the number is judged. With no code at all the method throws
            // rather than returning INVALID.
            var code = await _codeRepository.GetLatest(phoneNumber);
            if (code == null)
            {
                throw new KSAException(KSAExceptionCode.EarlyAccessCode.NotFound);
            }

            // Expiry is checked first, so an expired code reports EXPIRED even when the passcode
            // is wrong or the status is not ACTIVE.
            if (code.ExpiryDate < DateTime.UtcNow)
            {
                verificationModel.VerificationStatus = PasscodeVerificationStatus.EXPIRED;
            }
            else if (code.Passcode == passcodeModel.Passcode && code.Status == EarlyAccessCodeStatus.ACTIVE)
            {
                // VALID needs both a matching passcode and ACTIVE status. A correct passcode on a
                // PENDING code, or a wrong passcode on an ACTIVE one, falls through to INVALID.
                verificationModel.VerificationStatus = PasscodeVerificationStatus.VALID;
                // Save because user consumed
                code.WasUsed = true;
                // Only on the VALID path is the code written back, with WasUsed set to true.
                await _codeRepository.Update(code);
            }
            else
            {
                verificationModel.VerificationStatus = PasscodeVerificationStatus.INVALID;
            }

            return verificationModel;
        }

        /// <summary>
        /// Add/Request access code.
        /// </summary>
        /// <param name="accessCodeModel">Model to create new access code.</param>
        /// <returns></returns>
        public async Task<EarlyAccessCodeDTO> Add(CreateAccessCodeModel accessCodeModel)
        {
            if (accessCodeModel == null)
            {
                throw new KSAException(KSAExceptionCode.General.ModelNull);
            }

            // Unlike RequestAccessCode, this path does not check for an existing code, and it
            // takes passcode, status and expiry from the caller.
            var phoneNumber = accessCodeModel.PhoneNumber.ToSaudiNationalNumber();
            if (phoneNumber == null)
            {
                throw new KSAException(KSAExceptionCode.Client.InvalidPhoneNumber);
            }

            var client = await _clientRepository.GetByPhoneNumber(accessCodeModel.PhoneNumber);
            if (client != null)
            {
                throw new KSAException(KSAExceptionCode.Client.ClientAlreadyExits);
            }

            var code = new EarlyAccessCode
            {
                PhoneNumber = phoneNumber,
                ExpiryDate = accessCodeModel.ExpiryDate,
                RequestedDate = DateTime.UtcNow,
                Status = accessCodeModel.Status,
                Passcode = accessCodeModel.Passcode,
                WasUsed = false
            };

            // The DTO is built from the entity returned by the repository's Add, not from the
            // local object.
            return new EarlyAccessCodeDTO(await _codeRepository.Add(code));
        }

        /// <summary>
        /// Reads the first sheet of the uploaded workbook, checks its header row and parses the
        /// data rows into early access codes. All rows are stored with one AddMany call. Parsing
        /// finishes before that call, so a bad header, an empty mandatory field or an unparsable
        /// value throws before anything is saved.
        /// </summary>
        public async Task ImportStores(IFormFile file)
        {
            using (DocumentFormat.OpenXml.Packaging.SpreadsheetDocument document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(file.OpenReadStream(), false))
            {
                var workbookPart = document.WorkbookPart;

                // The shared string table is loaded once, and this list is passed to every cell
                // lookup below.
                var sharedStringItems = workbookPart.SharedStringTablePart.SharedStringTable.Elements<DocumentFormat.OpenXml.Spreadsheet.SharedStringItem>().ToList();

                // Only the first sheet is read; any other sheets are ignored.
                var sheet = workbookPart.Workbook.Sheets.Cast<DocumentFormat.OpenXml.Spreadsheet.Sheet>().First();
                var worksheetPart = (DocumentFormat.OpenXml.Packaging.WorksheetPart)workbookPart.GetPartById(sheet.Id);
                var workSheet = worksheetPart.Worksheet.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.SheetData>();

                ParseHeader(workSheet, sharedStringItems);

                var storeModels = ParseWorksheet(workSheet, sharedStringItems);

                await _codeRepository.AddMany(storeModels);
            }
        }

        private static void ParseHeader(DocumentFormat.OpenXml.Spreadsheet.SheetData workSheet, List<DocumentFormat.OpenXml.Spreadsheet.SharedStringItem> sharedStringItems)
        {
            // The first row must hold these seven names in this exact order. string.Equals
            // compares ordinally and is case-sensitive, so "passcode" instead of "Passcode" throws
            // Upload.Headers.
            var cells = workSheet.Elements<DocumentFormat.OpenXml.Spreadsheet.Row>().FirstOrDefault().Elements<DocumentFormat.OpenXml.Spreadsheet.Cell>().ToArray();

            if (!(StoreService.GetSharedStringItemById(cells[0], sharedStringItems).Equals("Id")  &&
                StoreService.GetSharedStringItemById(cells[1], sharedStringItems).Equals("Passcode") &&
                StoreService.GetSharedStringItemById(cells[2], sharedStringItems).Equals("PhoneNumber") &&
                StoreService.GetSharedStringItemById(cells[3], sharedStringItems).Equals("ExpiryDate") &&
                StoreService.GetSharedStringItemById(cells[4], sharedStringItems).Equals("Status") &&
                StoreService.GetSharedStringItemById(cells[5], sharedStringItems).Equals("RequestedDate") &&
                StoreService.GetSharedStringItemById(cells[6], sharedStringItems).Equals("WasUsed")))
            {
                throw new KSAException(KSAExceptionCode.Upload.Headers);
            }
        }

        private List<EarlyAccessCode> ParseWorksheet(DocumentFormat.OpenXml.Spreadsheet.SheetData workSheet, List<DocumentFormat.OpenXml.Spreadsheet.SharedStringItem> sharedStringItems)
        {
            var rows = workSheet.Elements<DocumentFormat.OpenXml.Spreadsheet.Row>().ToArray();
            var storeModels = new List<EarlyAccessCode>();

            // Starts at 1 to skip the header row checked by ParseHeader.
            for (int i = 1; i < rows.Length; i++)
            {
                // Stops when first empty row
                if (!RowHasMandatoryValues(workSheet, rows[i]))
                {
                    // Rows after the first short row are never read, even if they hold data.
                    break;
                }

                // Column 0, the Id, is not copied into the new entity.
                var cells = StoreService.GetCellsByColumn(rows[i]);

                // DateTime.Parse uses the current culture, and bool.Parse accepts only "true" or
                // "false" in any case. A value either cannot read throws a FormatException and
                // aborts the whole import.
                storeModels.Add(new EarlyAccessCode
                {
                    Passcode = StoreService.GetSharedStringItemById(cells[1], sharedStringItems),
                    PhoneNumber = StoreService.GetSharedStringItemById(cells[2], sharedStringItems),
                    ExpiryDate = DateTime.Parse(StoreService.GetSharedStringItemById(cells[3], sharedStringItems)),
                    Status = StoreService.GetSharedStringItemById(cells[4], sharedStringItems).StringToEnum<EarlyAccessCodeStatus>(),
                    RequestedDate = DateTime.Parse(StoreService.GetSharedStringItemById(cells[5], sharedStringItems)),
                    WasUsed = bool.Parse(StoreService.GetSharedStringItemById(cells[6], sharedStringItems)),
                });
            }

            return storeModels;
        }
        private bool RowHasMandatoryValues(DocumentFormat.OpenXml.Spreadsheet.SheetData workSheet, DocumentFormat.OpenXml.Spreadsheet.Row row)
        {
            var cells = StoreService.GetCellsByColumn(row);
            // A row with fewer than seven cells counts as the end of the data, not an error. For
            // example, a row with three cells stops the loop.
            if (cells.Length < 7)
            {
                return false;
            }
            // A full-width row with an empty passcode or phone number is an error, not an end of
            // data. The thrown message includes the row's index.
            if (StoreService.IsEmptyCell(cells[1]))
            {
                throw new KSAException(KSAExceptionCode.Upload.EmptyField, $"Passcode  is empty: {row.RowIndex}", false);
            }
            if (StoreService.IsEmptyCell(cells[2]))
            {
                throw new KSAException(KSAExceptionCode.Upload.EmptyField, $"Phone number is empty: {row.RowIndex}", false);
            }

            return true;
        }
    }
}
