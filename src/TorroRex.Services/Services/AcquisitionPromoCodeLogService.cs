/*
 * Validates, applies and cancels acquisition promo codes for an order, and bulk-loads new codes
 * from an uploaded Excel sheet. Applying checks the plan, the phone number, the code's payment
 * type, its age and whether any earlier log for the code is Done. It then prices the order through
 * the Huawei utility service with the discount and appends an Applied log row. Cancelling works
 * only when the latest log for the code and number is Applied. It reprices with zero discount and
 * appends a Canceled row, so here status changes add rows rather than edit them. Imports parse the
 * sheet first, then insert in batches and return one list of failure messages.
 */
using ClosedXML.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.ReferralCode.DTO;
using TorroRex.Entities.API.Models.ReferralCode.RequestModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TorroRex.Common.Extensions;

namespace TorroRex.Services.Services
{
    public class AcquisitionPromoCodeLogService : BaseService, IAcquisitionPromoCodeService
    {

        private IClientMsisdnRepository _clientMsisdnRepository;
        private IAcquisitionPromoCodeRepository _promoRepository;
        private IAcquisitionPromoCodeLogRepository _PromoLogRepository;
        private IOtoOrderRepository _orderRepository;
        private IPrimaryPlanRepository _primaryPlanRepository;
        private IUtilityHuaweiService _utilityHuaweiService;
        private IAcquisitionPromoCodeOffersRepository _PromoOffersRepository;

        /// <summary>
        /// Shared chunk size for both bulk-insert paths. For example, 7,000 codes become groups of
        /// 3,000, 3,000 and 1,000, each sent in its own AddMany call.
        /// </summary>
        private const int BatchSize = 3000;

        /// <summary>
        /// Every dependency is resolved once here through extension methods on the service
        /// provider, so each service instance keeps the same repositories for its lifetime.
        /// </summary>
        public AcquisitionPromoCodeLogService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _promoRepository = serviceProvider.GetAcquisitionPromoCodeRepository();
            _PromoLogRepository = serviceProvider.GetAcquisitionPromoCodeLogRepository();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _utilityHuaweiService = serviceProvider.GetUtilityHuaweiService();
            _PromoOffersRepository = serviceProvider.GetAcquisitionPromoCodeOffersRepository();
        }

        /// <summary>
        /// Checks run cheapest-first and each failure throws a KSAException with its own code. A
        /// null return only happens if the validity check returns false, and that check either
        /// returns true or throws.
        /// </summary>
        public async Task<ReferralCodeDTO> ApplyPromoCode(ReferralCodeReq request, int clientId, ServiceLanguage language)
        {
            // The code is trimmed in place on the request, so the repository lookup and the log
            // row both use the trimmed value.
            request.Code = request.Code.Trim();
            var offeringInfo = await _primaryPlanRepository.Get(request.PrimaryOfferingId);
            if (offeringInfo == null)
            {
                throw new KSAException(KSAExceptionCode.Plan_NotFound);
            }
            // The country code is stripped first, then the first remaining digit is tested. An
            // empty result yields '\0' from ElementAtOrDefault and passes this check.
            if (request.PhoneNumber.RemoveCountryCode().ElementAtOrDefault(0) == '8')
            {
                throw new KSAException(KSAExceptionCode.ReferralCode_NotValidMSISDN);
            }
            var promo = await _promoRepository.Get(request.Code);
            if (promo == null)
            {
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode_NotFound);
            }
            // A prepaid-only code cannot be applied to a plan of a different payment type; the
            // comparison uses the plan fetched above.
            if (!(promo.PaymentType.Equals(offeringInfo.PaymentType)))
            {
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode_NotApplicable);
            }
            // Age is measured from CreationDate, not from the stored ExpiryDate. For example, a
            // code created four months ago fails here even if its ExpiryDate were later.
            if (promo.CreationDate.AddMonths(3) < DateTime.UtcNow)
            {
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode_ExpirePromoCode);
            }
            if (await PromoCodeApplingValidity(request.Code))
            {
                // The logged discount is the plan price minus the discounted price. If
                // ApplyDiscount turns a price of 100 into 80, the amount stored and returned is
                // 20.
                decimal discountedPrice = offeringInfo.Price.ApplyDiscount((decimal)promo.DiscountPercentage);
                decimal discountAmount = offeringInfo.Price - discountedPrice;
                
                try
                {
                    // The summary is computed before the log is written. If pricing fails, no
                    // Applied row is added and the exception is logged and rethrown.
                    var orderSummary = await _utilityHuaweiService.OrderSummary(new CalOneOffFeeRequest()
                    {
                        PhoneNumber = request.PhoneNumber,
                        PrimaryOfferingId = request.PrimaryOfferingId,
                        IsMNP = request.IsMNP,
                        ExtraSimCount = request.ExtraSimCount,
                        DiscountPercentage = promo.DiscountPercentage,
                        CommitmentId = request?.CommitmentId ?? 0
                    }, language, clientId);

                    // The log records the plan price and discount amount, and takes Validity from
                    // the promo's ExpiryDate, not from the three-month age rule above.
                    await _PromoLogRepository.Add(new AcquisitionPromoCodeLog
                    {
                        AddedDate = DateTime.UtcNow,
                        ModifiedDate = DateTime.UtcNow,
                        ClientId = clientId,
                        Msisdn = request.PhoneNumber,
                        PromoCode = request.Code,
                        OfferId = request.PrimaryOfferingId,
                        Price = offeringInfo.Price,
                        DiscountAmount = discountAmount,
                        Status = AcquisitionPromoCodeStatus.Applied,
                        Validity = promo.ExpiryDate
                    });


                    return new ReferralCodeDTO
                    {
                        discount = discountAmount,
                        percentage = promo.DiscountPercentage,
                        isPromoCode = true,
                        DepositText = orderSummary.DepositText,
                        PriceToPay = orderSummary.PriceToPay,
                        ReceiptFields = orderSummary.ReceiptFields,
                        Totals = orderSummary.Totals
                    };

                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error while Appling Promo Code");
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// Reverses an applied code by appending a Canceled row that copies the fields of the
        /// latest log, so the history keeps both rows. Everything inside the try, including the
        /// not-found case, is logged and rethrown.
        /// </summary>
        public async Task<ReferralCodeDTO> CancelPromoCode(ReferralCodeReq request, int clientId, ServiceLanguage language)
        {
            try
            {
                request.Code = request.Code.Trim();
                var latestlog = await _PromoLogRepository.GetLastLog(request.Code, request.PhoneNumber);

                // Only a latest log in Applied state can be cancelled. A missing log, or one
                // already Canceled, Pending or Done, is reported as not found.
                if (latestlog != null && latestlog.Status == AcquisitionPromoCodeStatus.Applied)
                {
                    // Repricing uses DiscountPercentage 0, so the returned totals reflect the
                    // undiscounted order. The request values, not the logged ones, drive this
                    // calculation.
                    var orderSummary = await _utilityHuaweiService.OrderSummary(new CalOneOffFeeRequest()
                    {
                        PhoneNumber = request.PhoneNumber,
                        PrimaryOfferingId = request.PrimaryOfferingId,
                        IsMNP = request.IsMNP,
                        ExtraSimCount = request.ExtraSimCount,
                        DiscountPercentage = 0,
                        CommitmentId = request?.CommitmentId ?? 0
                    }, language, clientId);

                    await _PromoLogRepository.Add(new AcquisitionPromoCodeLog
                    {
                        AddedDate = DateTime.UtcNow,
                        ModifiedDate = DateTime.UtcNow,
                        ClientId = latestlog.ClientId,
                        Msisdn = latestlog.Msisdn,
                        PromoCode = latestlog.PromoCode,
                        OfferId = latestlog.OfferId,
                        Price = latestlog.Price,
                        DiscountAmount = latestlog.DiscountAmount,
                        Status = AcquisitionPromoCodeStatus.Canceled,
                        Validity = latestlog.Validity
                    });

                    return new ReferralCodeDTO
                    {
                        discount = 0,
                        percentage = 0,
                        isPromoCode = true,
                        DepositText = orderSummary.DepositText,
                        PriceToPay = orderSummary.PriceToPay,
                        ReceiptFields = orderSummary.ReceiptFields,
                        Totals = orderSummary.Totals

                    };
                }
                else
                {
                    throw new KSAException(KSAExceptionCode.AcquisitionPromoCode_NotFound);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while Canceling Referral Code");
                throw;
            }
        }

        /// <summary>
        /// Looks at every log row for the code regardless of phone number, so one Done row anywhere
        /// blocks the code for all users. It throws rather than returning false.
        /// </summary>
        public async Task<bool> PromoCodeApplingValidity(string promoCode)
        {
            var logs = await _PromoLogRepository.GetPromoLogs(promoCode);
            if (logs.Any(x => x.Status == AcquisitionPromoCodeStatus.Done))
            {
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode_AlreadyRedeemed);
            }
            return true;
        }

        /// <summary>
        /// Returns the log matched to this order and code only while it is Pending. Any other
        /// status, or no match, yields null.
        /// </summary>
        public async Task<AcquisitionPromoCodeLog> GetAppliedPromoLogForOrder(int orderId, string promoCode)
        {
            var lastAppliedStatus = await _PromoLogRepository.GetPromoLogByOrderAndPromo(orderId, promoCode);
            if (lastAppliedStatus != null && lastAppliedStatus.Status == AcquisitionPromoCodeStatus.Pending)
            {
                return lastAppliedStatus;
            }
            return null;
        }

        /// <summary>
        /// Extraction failures are collected while parsing, and insertion failures are collected
        /// per batch. On normal completion both are merged into one returned list, with database
        /// failures first.
        /// </summary>
        public async Task<List<string>> AddPromoCodes(IFormFile file)
        {
            if (file == null || file.Length == 0)
            {
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode_WrongFile);
            }

            List<KeyValuePair<string, int>> promoCodes = new List<KeyValuePair<string, int>>();
            List<string> extractionFailures = new List<string>(); // Failures during Excel extraction
            List<string> dbFailures = new List<string>(); // Failures during database insertion

            try
            {
                // Step 1: Extract promo codes and discounts from Excel
                promoCodes = await ExtractPromoCodesFromExcel(file, extractionFailures);
            }
            catch (Exception)
            {
                throw;
            }

            // If no row parsed successfully, the whole upload is rejected even when
            // extractionFailures holds row messages.
            if (!promoCodes.Any())
            {
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode_NotFound);
            }

            {
                // Step 2: Batch insert into the database
                try
                {
                    await BatchInsertIntoDatabase(promoCodes, dbFailures);

                    // Step 3: Combine extraction and database failures
                    dbFailures.AddRange(extractionFailures);

                    // Step 4: Return combined failures
                    return dbFailures;
                }
                catch (Exception)
                {
                    // If the batch insert throws, only the database failures gathered so far are
                    // returned, without the extraction messages.
                    return dbFailures;
                }
            }
        }

        /// <summary>
        /// The upload is copied to a uniquely named temp file so ClosedXML can open it from disk.
        /// The file is deleted right after opening and before any rows are read.
        /// </summary>
        public async Task<List<KeyValuePair<string, int>>> ExtractPromoCodesFromExcel(IFormFile file, List<string> extractionFailures)
        {
            try
            {

                List<KeyValuePair<string, int>> promoCodesWithDiscount = new List<KeyValuePair<string, int>>();
                var fileExtension = Path.GetExtension(file.FileName);
                var fileName = Guid.NewGuid().ToString() + fileExtension;
                var filePath = Path.Combine(Path.GetTempPath(), fileName);

                // Save the file to the specified path
                using (FileStream fileStream = File.Create(filePath))
                {
                    file.CopyTo(fileStream);
                }


                var workbook = XLWorkbook.OpenFromTemplate(filePath);
                File.Delete(filePath);
                var worksheet = workbook.Worksheets.First();

                // The counter only marks the first row as a header. After that it stays 2 and has
                // no other use.
                int count = 1;
                foreach (var row in worksheet.Rows().ToList())
                {
                    if (count == 1) // Skip header row
                    {
                        count = 2;
                        continue;
                    }

                    // The first row whose column A is blank ends parsing, so rows below a gap are
                    // never read.
                    if (string.IsNullOrWhiteSpace(row.Cell(1).Value.ToString()) || string.IsNullOrEmpty(row.Cell(1).Value.ToString()))
                    {
                        break; // Stop if a blank cell is found
                    }

                    var code = row.Cell(1).Value.ToString().Trim();
                    var percentage = row.Cell(2).Value.ToString().Trim();

                    // A row with a non-integer discount, such as "15%" or "12.5", is recorded as a
                    // failure with its sheet row number, and parsing continues.
                    if (string.IsNullOrWhiteSpace(code) || !int.TryParse(percentage, out _))
                    {
                        extractionFailures.Add($"Row {row.RowNumber()}: Invalid promo code or discount");
                        continue;
                    }

                    promoCodesWithDiscount.Add(new KeyValuePair<string, int>(code, int.Parse(percentage)));
                }

                return promoCodesWithDiscount;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each batch is converted to entities and inserted on its own. A failing batch adds one
        /// message per code with the exception text, and later batches are still tried.
        /// </summary>
        private async Task BatchInsertIntoDatabase(List<KeyValuePair<string, int>> promoCodes, List<string> dbFailures)
        {
            var batches = promoCodes
               .Select((code, index) => new { code, index })
               .GroupBy(x => x.index / BatchSize)
               .Select(g => g.Select(x => x.code).ToList())
               .ToList();

            foreach (var batch in batches)
            {
                // All codes get the current time as CreationDate and an ExpiryDate three months
                // ahead, matching the age check in ApplyPromoCode. No PaymentType is set here.
                var promoCodesList = batch.Select(promoCode => new AcquisitionPromoCode()
                {
                    PromoCode = promoCode.Key,
                    CreationDate = DateTime.UtcNow,
                    ExpiryDate = DateTime.UtcNow.AddMonths(3),
                    DiscountPercentage = promoCode.Value
                }).ToList();

                try
                {
                    await _promoRepository.AddMany(promoCodesList);
                }
                catch (Exception ex)
                {
                    // Capture database insertion errors
                    dbFailures.AddRange(batch.Select(p => $"{p.Key}: {ex.Message}"));
                }
            }
        }

        /// <summary>
        /// Falls back to an empty list when no prefixes are configured, so callers never receive
        /// null.
        /// </summary>
        public List<string> GetAvailablePrefixes()
        {
            return _config.General.PromoCodePrefixes ?? new List<string>();
        }

        /// <summary>
        /// Builds a code of prefix.Length + length characters. Each random character is drawn from
        /// 26 letters and 10 digits using the cryptographic generator.
        /// </summary>
        private string GenerateRandomCode(string prefix, int length, Random random)
        {
            
            const string uppercaseLettersAndDigits = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

            char[] randomPart = new char[length];
            for (int i = 0; i < length; i++)
            {
                randomPart[i] = uppercaseLettersAndDigits[RandomNumberGenerator.GetInt32(uppercaseLettersAndDigits.Length)];
            }

            // Letters are upper-case at this point. MixCase then lowers some of them, so "AB3XYZ"
            // could become "aB3xYz".
            var code = MixCase(new string(randomPart), random);

            // Return the full code with the prefix
            return prefix + code;
        }

        /// <summary>
        /// Each letter is independently kept or changed by a cryptographic coin flip. Digits and
        /// other characters are copied unchanged, and the output has the same length as the input.
        /// </summary>
        private string MixCase(string input, Random random)
        {
            char[] result = new char[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                if (char.IsLetter(input[i]))
                {
                    result[i] = RandomNumberGenerator.GetInt32(2) == 0 ? char.ToLower(input[i]) : char.ToUpper(input[i]);
                }
                else
                {
                    result[i] = input[i];
                }
            }
            return new string(result);
        }

        /// <summary>
        /// Works like the Excel batch insert but takes ready-built entities. Failures are reported
        /// by each entity's PromoCode with the batch's exception message.
        /// </summary>
        private async Task BatchInsertGeneratedCodes(List<AcquisitionPromoCode> promoCodes, List<string> dbFailures)
        {
            var batches = promoCodes
                .Select((code, index) => new { code, index })
                .GroupBy(x => x.index / BatchSize)
                .Select(g => g.Select(x => x.code).ToList())
                .ToList();

            foreach (var batch in batches)
            {
                try
                {
                    await _promoRepository.AddMany(batch);
                }
                catch (Exception ex)
                {
                    dbFailures.AddRange(batch.Select(p => $"{p.PromoCode}: {ex.Message}"));
                }
            }
        }

    }
}
