/*
 * Manages the per-client redemption records that belong to a benefit: it seeds them when a benefit
 * is created or its quantity changes, assigns one to a client on redemption, and draws random
 * winners. Add and Update build records either from the first column of an uploaded spreadsheet or
 * as blank placeholders. They write through the caller's unit of work when one is given, and
 * through the service's own repository otherwise. Redeem checks the benefit, the client and the
 * balance before it opens a serializable transaction, in which it claims or creates a record and
 * charges the client, committing only after the charge succeeds. PickWinners reads participating
 * records, draws random indexes, marks the chosen clients' records as WON in one transaction and
 * then loads their email views.
 */
using ClosedXML.Excel;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.BenefitModels.Email;
using TorroRex.Entities.API.Models.BenefitModels.Mobile;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using static TorroRex.Common.Exceptions.KSAExceptionCode.Benefit;
using static TorroRex.Common.Exceptions.KSAExceptionCode.Client;
using static TorroRex.Common.Exceptions.KSAExceptionCode.Huawei;

namespace TorroRex.Services.Services
{
    public class RedeemedBenefitService : BaseService, IRedeemedBenefitService
    {
        /// <summary>
        /// Repository used when no unit of work is passed; GetRedeemedBenefitRepository picks
        /// between it and the unit of work's own repository.
        /// </summary>
        private readonly IRedeemedBenefitRepository _benefitRedeemedRepository;
        private readonly IBenefitRepository _benefitRepository;
        private readonly IAttachmentRepository _attachmentRepository;
        private readonly IClientRepository _clientRepository;
        private readonly IRandomGeneratorService _randomGeneratorService;
        private readonly ISmsService _smsService;
        private readonly IEmailSendingStrategy<RedeemBenefitEmailData> _emailStrategy;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IAccountsReceivablesHuaweiService _accountsReceivablesHuaweiService;

        /// <summary>
        /// All collaborators are resolved once from the provider, which is also handed to the base
        /// class.
        /// </summary>
        public RedeemedBenefitService(IServiceProvider services)
            : base(services)
        {
            _benefitRedeemedRepository = services.GetBenefitRedeemedRepository();
            _benefitRepository = services.GetBenefitRepository();
            _attachmentRepository = services.GetAttachmentRepository();
            _clientRepository = services.GetClientRepository();
            _randomGeneratorService = services.GetRandomGeneratorService();
            _smsService = services.GetSmsService();
            _emailStrategy = services.GetRedeemBenefitEmailStrategy();
            _clientMsisdnRepository = services.GetClientMsisdnRepository();
            _accountsReceivablesHuaweiService = services.GetArHuaweiService();
        }

        /// <summary>
        /// create a data for redeemed benefit based on type
        /// </summary>
        /// <param name="benefitId">benefit to create redeemed benefits for it</param>
        /// <param name="type">benefit type</param>
        /// <param name="streamFile">excel file stream for E type</param>
        /// <param name="quantityOfUser">number of redeemed benefits for C type</param>
        /// <param name="uow">transaction</param>
        public async Task Add(int benefitId, BenefitType type, Stream streamFile, int? quantityOfUser,
            IUnitOfWork uow = null)
        {
            // Starts empty, so any benefit type not handled below produces no records and no
            // write.
            List<RedeemedBenefit> redeemedBenefits = new();

            if (type == BenefitType.RANDOM_PARTICIPANT)
            {
                // Promo codes come from the spreadsheet: one record per non-empty first-column
                // cell, skipping the header row.
                redeemedBenefits = ImportFromExcel(streamFile, benefitId);
            }
            else
            if (type == BenefitType.FIRST_PARTICIPANT || type == BenefitType.LIMITED || type == BenefitType.WIRELESS_RECHARGE)
            {
                // These types get blank placeholder records with an empty promo code, for example
                // quantityOfUser 5 gives five records and null gives none.
                redeemedBenefits = GenereateRedeemedBenefits(benefitId, quantityOfUser);
            }

            // The bulk write is skipped when nothing was built, such as a null quantity or a sheet
            // holding only its header row.
            if (redeemedBenefits.Count() > 0)
            {
                await GetRedeemedBenefitRepository(uow).BulkAdd(redeemedBenefits);
            }
        }

        /// <summary>
        /// update number of redeemed benefits when quantity is edit
        /// </summary>
        /// <param name="benefitId">benefit</param>
        /// <param name="type">benefit type</param>
        /// <param name="quantityOfUser">new benefit number of users</param>
        /// <param name="uow">transaction</param>
        public async Task Update(int benefitId, BenefitType type, int? quantityOfUser = 0, IUnitOfWork uow = null)
        {
            // Spreadsheet-seeded benefits are never resized by quantity.
            if (type == BenefitType.RANDOM_PARTICIPANT)
            {
                return;
            }

            var statuses = await GetRedeemedBenefitRepository(uow).GetCountsOfStatus(benefitId);

            int availableRedeemedBenefits = GetCountOfStatus(statuses, RedeemedBenefitType.AVAILABLE);
            int participatedRedeemedBenefits = GetCountOfStatus(statuses, RedeemedBenefitType.WON);
            // The new quantity is compared with AVAILABLE plus WON records only; records in any
            // other status are left out of the count and untouched.
            int numberOfAvailableBenefits = availableRedeemedBenefits + participatedRedeemedBenefits;

            // With no AVAILABLE or WON records left, nothing is generated, so such a benefit is
            // not topped up to the new quantity.
            if (numberOfAvailableBenefits == 0)
            {
                return;
            }

            if (numberOfAvailableBenefits == quantityOfUser.Value)
            {
                return;
            }

            // Example: 7 counted records and a new quantity of 4 asks the repository to delete 3
            // records of this benefit; which ones go is decided by the repository.
            if (numberOfAvailableBenefits > quantityOfUser.Value)
            {
                int numberOfNotAvailable = numberOfAvailableBenefits - (int)quantityOfUser;
                await GetRedeemedBenefitRepository(uow).DeleteNumberOfRedeemedBenefit(numberOfNotAvailable, benefitId);
            }
            else
            {
                // Example: 4 counted records and a new quantity of 10 generates 6 more blank
                // records.
                int numberOfAvailableBenefit = (int)quantityOfUser - numberOfAvailableBenefits;

                List<RedeemedBenefit> redeemedBenefits =
                    GenereateRedeemedBenefits(benefitId, numberOfAvailableBenefit);

                if (redeemedBenefits.Count() > 0)
                {
                    await GetRedeemedBenefitRepository(uow).BulkAdd(redeemedBenefits);
                }
            }
        }

        /// <summary>
        /// redeem benefit par user
        /// </summary>
        /// <param name="redeemDto">client data for delivery</param>
        /// <param name="clientId">user who will redeem</param>
        /// <returns></returns>
        public async Task<RedeemedBenefitViewMobile> Redeem(RedeemBenefitAddMobile redeemDto, int clientId,
            ServiceLanguage language)
        {
            // Every check up to the balance check runs before any transaction opens, and each
            // failure throws a KSAException with its own code, so nothing is written in those
            // cases.
            Benefit benefit = await _benefitRepository.Get(redeemDto.BenefitId) ?? throw new KSAException(Benefit_NotFound);
            benefit.ValidateForRedeemBenefit();

            redeemDto.ValidateDeliveryAddressByType(benefit.Type);

            Client client = await _clientRepository.Find(clientId);
            if (client == null)
            {
                throw new KSAException(Client_InvalidId);
            }

            // A client with no stored number passes a null phone number to the balance lookup.
            ClientMsisdn clientMsisdn = await _clientMsisdnRepository.Get(clientId);
            ClientAccountDetails clientDetails = await _accountsReceivablesHuaweiService.GetClientAccountDetails(
                clientMsisdn?.PhoneNumber, benefit.Price, AdjustmentProductType.Benefit);

            // The balance must cover the benefit price before any record is claimed.
            if (!clientDetails.ClientHasEnoughFunds)
            {
                throw new KSAException(Huawei_InvalidBenefitBalance);
            }

            using TransactionSession transactionSession = new(_services);
            UnitOfWork uow = transactionSession.UnitOfWork;
            // The claim of an available record and the earlier-redemption check run under
            // serializable isolation; the using declaration disposes the session on every exit,
            // including the early return below.
            uow.Begin(IsolationLevel.Serializable);

            try
            {
                RedeemedBenefit redeemedBenefit;

                if (benefit.Type == BenefitType.WIRELESS_RECHARGE)
                {
                    // Wireless recharge returns empty codes without claiming a record, charging
                    // the client or committing.
                    return new RedeemedBenefitViewMobile(string.Empty, string.Empty, benefit.Type);
                }

                if (benefit.IsRandomSelection())
                {
                    // Random-selection benefits create a fresh participant record, but only after
                    // confirming the client has none for this benefit.
                    redeemedBenefit = await GenerateForParticipant(clientId, benefit.Id, redeemDto.DeliveryAddress, uow);
                }
                else
                {
                    // All other benefits claim one existing available record; if none is left,
                    // Benefit_NotAvailable is thrown and the catch rolls back.
                    redeemedBenefit = await uow.RedeemedBenefitRepository.GetSingleAvailableReedemedBenefit(redeemDto.BenefitId)
                        ?? throw new KSAException(Benefit_NotAvailable);

                    if (benefit.IsLimitedToOneUser == true)
                    {
                        // The one-per-client check runs only when the flag is true; a null flag
                        // skips it.
                        await ValidateUserRedeemBenefit(clientId, benefit.Id, uow);
                    }

                    // The claimed record gets the client and delivery address, and the update is
                    // saved within the same transaction.
                    redeemedBenefit.ToWinner(clientId, redeemDto.DeliveryAddress);
                    await uow.RedeemedBenefitRepository.Update(redeemedBenefit);

                    // Notification failures are logged and swallowed, so a failed SMS or email
                    // never rolls back a completed redemption.
                    if (benefit.Type == BenefitType.RANDOM_PARTICIPANT)
                    {
                        try
                        {
                            var attachment = await _attachmentRepository.GetBenefitHeader(benefit.Id, language);
                            await SendSms(benefit, client, language);
                            await NotifyEmailBenefitRedeem(client, benefit, redeemedBenefit, attachment, language);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError("Error to send email at redeem benefit", ex);
                        }
                    }

                    // When the client already has a delivered record for this first-participant
                    // benefit, the new record's delivery state is set to STARTED.
                    if (benefit.Type == BenefitType.FIRST_PARTICIPANT
                        && await uow.RedeemedBenefitRepository.GetFirstAlreadyDelivered(benefit.Id, clientId) != null)
                    {
                        await uow.RedeemedBenefitRepository.UpdateDeliveryState(
                            redeemedBenefit.Id, RedeemedBenefitDeliveryState.STARTED);
                    }
                }

                // The charge comes last and is inside the try, so if it throws, the record changes
                // above roll back and Commit is never reached.
                await _accountsReceivablesHuaweiService.MakeAdjustment(
                    clientDetails, benefit.Price, AdjustmentProductType.Benefit);

                uow.Commit();

                // Placeholder records carry an empty promo code, so the response code is empty for
                // them.
                return new RedeemedBenefitViewMobile(redeemedBenefit.PromoCode, string.Empty, benefit.Type);
            }
            catch (Exception)
            {
                uow.Rollback();
                throw;
            }
        }

        /// <summary>
        /// pick winners from participated clients to win the benefit
        /// </summary>
        /// <param name="benefitId">benefit to pick its winner</param>
        /// <param name="numberOfWinners">number of winners for this benefit</param>
        /// <returns></returns>
        public async Task PickWinners(int benefitId, int numberOfWinners)
        {
            // Winners must number at least one, and an existing WON record means winners were
            // already picked, so a benefit is drawn only once.
            if (numberOfWinners < 1)
            {
                throw new KSAException(Benefit_NoPositiveNumberUser);
            }

            var wonBenefit = await _benefitRedeemedRepository.GetSingleWonReedemedBenefit(benefitId);
            if (wonBenefit != null)
            {
                throw new KSAException(Benefit_AlreadyWinnerPicked);
            }

            IEnumerable<RedeemedBenefit> redeemedBenefits = await _benefitRedeemedRepository.GetParticipating(benefitId);
            // The winner ids are a lazy sequence, so each time it is enumerated below, the indexes
            // are mapped again.
            IEnumerable<int> winners = await GetWinnerIds(redeemedBenefits, numberOfWinners);

            IEnumerable<RedeemedBenefitEmailView> winnerBenefits = await UpdateWinnerRedeemedBenefits(redeemedBenefits, winners);

            // A null email-view result ends the call without notification.
            if (winnerBenefits is null)
            {
                return;
            }

            await NotifyWinners(winnerBenefits);
        }

        /// <summary>
        /// get number of redeemItem with status RedeemedBenefitType.WON
        /// </summary>
        /// <param name="benefitId">benefit to get its statuses</param>
        /// <returns></returns>
        public async Task<int> GetRedeemedCount(int benefitId)
        {
            var statuses = await _benefitRedeemedRepository.GetCountsOfStatus(benefitId);

            // Returns the WON count, or 0 when the repository returns null or has no WON row.
            return statuses?.Where(c => c.Status == RedeemedBenefitType.WON)?.FirstOrDefault()?.Count ?? default;
        }

        public async Task DeleteByBenefit(int benefitId) => await _benefitRedeemedRepository.DeleteByBenefit(benefitId);

        private async Task NotifyWinners(IEnumerable<RedeemedBenefitEmailView> winnerBenefits)
        {
            // First throws if the sequence is empty; the benefit id of the first view selects the
            // header attachment.
            RedeemedBenefitEmailView emailView = winnerBenefits.First();
            BenefitType type = emailView.Type;
            await _attachmentRepository.GetBenefitHeader(emailView.BenefitId);

            await Task.FromResult(true);
        }

        private async Task SendSms(Benefit benefit, Client client, ServiceLanguage language)
        {
            // English is used only for ServiceLanguage.English and every other language gets the
            // Arabic text, each with the benefit name in the matching language.
            string message = language == ServiceLanguage.English ?
                string.Format("Thank you for booking your spot for " + benefit.NameEN + ". We will soon get in touch with you on how you can take part in this thrilling experience! Stay tuned.") :
                string.Format("شكراً لحجزك مقعد في " + benefit.NameAR + "،  راح نتواصل معاك قريباً ونشرحلك طريقة المشاركة  بهذي التجربة الرهيبة !\nخليك قريب .");

            // Sending depends on the configuration flag, and the phone number is passed through
            // ToSaudiNationalNumber first.
            if (_config.General.SMSSendingEnable)
            {
                await _smsService.Send(client.PhoneNumber.ToSaudiNationalNumber(), message);
            }
        }

        private async Task<IEnumerable<RedeemedBenefitEmailView>> UpdateWinnerRedeemedBenefits(
            IEnumerable<RedeemedBenefit> redeemedBenefits, IEnumerable<int> winnerIds)
        {
            // Matches records by ClientId, so a client whose id is drawn has every one of their
            // records in this list marked WON.
            var winners = redeemedBenefits.Where(benefit => winnerIds.Any(winner => winner == benefit.ClientId));
            var tasks = new List<Task>();

            using TransactionSession transactionSession = new(_services);
            UnitOfWork uow = transactionSession.UnitOfWork;
            // All updates are started together, awaited as a group, and committed only if none
            // throws.
            uow.Begin(IsolationLevel.ReadCommitted);

            try
            {
                foreach (RedeemedBenefit benefit in winners)
                {
                    benefit.Status = RedeemedBenefitType.WON;
                    tasks.Add(uow.RedeemedBenefitRepository.Update(benefit));
                }

                await Task.WhenAll(tasks);

                uow.Commit();

                // First cannot hit an empty list here, because GetWinnerIds has already required
                // at least as many participants as winners, and winners number at least one.
                return await uow.RedeemedBenefitRepository.GetEmailView(redeemedBenefits.First().BenefitId);
            }
            catch (Exception ex)
            {
                uow.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// Example: 5 participants and 3 winners gives a max index of 4, and 4 &lt; 2 is false, so
        /// 3 random integers up to 4 are requested; 2 participants and 3 winners gives 1 &lt; 2,
        /// which throws.
        /// </summary>
        private async Task<IEnumerable<int>> GetWinnerIds(IEnumerable<RedeemedBenefit> redeemedBenefits, int winnerCount)
        {
            if (redeemedBenefits is null)
            {
                throw new KSAException(Benefit_NoRedeemedBenefits);
            }

            // Throws if a participating record has no client id.
            List<int> participants = redeemedBenefits.Select(benefit => benefit.ClientId.Value).ToList();
            int maxWinnerIndex = participants.Count() - 1;

            if (maxWinnerIndex < winnerCount - 1)
            {
                throw new KSAException(Benefit_WinnerCountLargerThanParticipantCount);
            }

            var randomIndex = await _randomGeneratorService.RandomIntegers(winnerCount, maxWinnerIndex);

            return GetIdsAtIndexes(participants, randomIndex);
        }

        /// <summary>
        /// Each drawn index is mapped to the client id at that position in the participant list.
        /// </summary>
        private IEnumerable<int> GetIdsAtIndexes(List<int> list, List<int> indexes)
        {
            foreach (int i in indexes)
            {
                yield return list.ElementAt(i);
            }
        }

        private async Task<RedeemedBenefit> GenerateForParticipant(
            int clientId, int benefitId, string deliveryAddress, IUnitOfWork uow = null)
        {
            // Checks for an earlier record first, then stores a new one and returns what the
            // repository gives back.
            await ValidateUserRedeemBenefit(clientId, benefitId, uow);

            return await GetRedeemedBenefitRepository(uow)
                .Add(RedeemedBenefit.New(clientId, benefitId, deliveryAddress));
        }

        private async Task ValidateUserRedeemBenefit(
            int userId, int benefitId, IUnitOfWork uow = null)
        {
            // Any existing record for this client and benefit blocks another, whatever its status.
            if (await GetRedeemedBenefitRepository(uow).GetUserRedeemedBenefit(userId, benefitId) != null)
            {
                throw new KSAException(Benefit_UserRedeemedBefore);
            }
        }

        /// <summary>
        /// Opens the stream read-only and reads only the first sheet in workbook order; cell text
        /// is resolved through the workbook's shared string table.
        /// </summary>
        private List<RedeemedBenefit> ImportFromExcel(Stream stream, int benefitId)
        {
            using SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Open(stream, false);

            WorkbookPart workbookPart = spreadsheetDocument.WorkbookPart;
            List<SharedStringItem> sharedStringItems = workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ToList();
            Sheet sheet = workbookPart.Workbook.Sheets.Cast<Sheet>().First();

            SheetData sheetData = ((WorksheetPart)workbookPart.GetPartById(sheet.Id)).Worksheet.GetFirstChild<SheetData>();

            return ParseWorksheet(sheetData, sharedStringItems, benefitId);
        }

        private List<RedeemedBenefit> ParseWorksheet(SheetData sheetData, List<SharedStringItem> sharedStringItems, int benefitId)
        {
            Row[] rows = sheetData.Elements<Row>().ToArray();

            var redeemedBenefits = new List<RedeemedBenefit>();
            // Skip the first row since it contains the headers
            for (int i = 1; i < rows.Length; i++)
            {
                // Handle only single column values
                string promoCode = StoreService.GetSharedStringItemById(rows[i].Elements<Cell>()
                                                                        .ToArray()[0], sharedStringItems);

                // Only the first cell of each row is read, and empty values are skipped rather
                // than stored.
                if (!string.IsNullOrEmpty(promoCode))
                {
                    redeemedBenefits.Add(new RedeemedBenefit(benefitId, promoCode));
                }
            }

            return redeemedBenefits;
        }

        /// <summary>
        /// A null count returns an empty list, and zero or a negative count never enters the loop,
        /// so the result is empty too.
        /// </summary>
        private List<RedeemedBenefit> GenereateRedeemedBenefits(int benefitId, int? selectedUserCount)
        {
            var redeemedBenefits = new List<RedeemedBenefit>();

            if (!selectedUserCount.HasValue)
            {
                return redeemedBenefits;
            }

            for (int i = 0; i < selectedUserCount; i++)
            {
                redeemedBenefits.Add(new RedeemedBenefit(benefitId, string.Empty));
            }

            return redeemedBenefits;
        }

        /// <summary>
        /// Uses the count of the first row with the matching status, or 0 when no such row exists.
        /// </summary>
        private int GetCountOfStatus(IEnumerable<RedeemedBenefitStatusView> statuses, RedeemedBenefitType status)
        {
            int? count = statuses.FirstOrDefault(x => x.Status == status)?.Count;

            if (count.HasValue)
            {
                return count.Value;
            }

            return 0;
        }

        /// <summary>
        /// A benefit's type may not change while any of its records is still available.
        /// </summary>
        public async Task ValidateChangeOfBenefitType(int benefitId, IUnitOfWork uow = null)
        {
            if ((await GetRedeemedBenefitRepository(uow).GetSingleAvailableReedemedBenefit(benefitId)) != null)
            {
                throw new KSAException(Benefit_UpdateTypeWithAvailableData);
            }
        }

        /// <summary>
        /// Using the unit of work's repository makes these calls join the caller's transaction.
        /// </summary>
        private IRedeemedBenefitRepository GetRedeemedBenefitRepository(IUnitOfWork uow)
        => uow == null ? _benefitRedeemedRepository : uow.RedeemedBenefitRepository;

        private async Task NotifyEmailBenefitRedeem(Client client, Benefit benefit,
            RedeemedBenefit redeemedBenefit, Attachment attachment, ServiceLanguage language)
        {
            RedeemBenefitEmailData emailData = new()
            {
                Client = client,
                Benefit = benefit,
                RedeemedBenefit = redeemedBenefit,
                BenefitHeaderImageUrl = attachment?.FileUrl
            };
            // The same email goes to the client and to the configured benefit notification
            // address.
            string[] emailsDistributionList = new[] { client.Email, _config.General.BenefitNotificationEmail };

            await _emailStrategy.Send(language, emailData, emailsDistributionList);
        }
    }
}
