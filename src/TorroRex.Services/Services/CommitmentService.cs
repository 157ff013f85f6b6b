/*
 * Stores and reads plan commitments through the commitment repository and resolves which
 * commitment applies to a subscriber. The subscriber lookups check a promissory note first,
 * confirming its status with the promissory note service when needed, and otherwise fall back to
 * the Free tier of the plan chosen on a paid SIM order. The Excel import runs only on an empty
 * commitments table. It saves one commitment per data row, matched to primary plans read through a
 * memory-cached list, and then adds zero-fee rows for tiers that a plan lacks.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.API.Models.PromissoryNoteModels;
using TorroRex.Entities.API.Models.SalesAppModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using TorroRex.Common.Extensions;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Inherits the memory cache and configuration access from BaseService; the cache is used only
    /// for the primary plan list.
    /// </summary>
    public class CommitmentService : BaseService, ICommitmentService
    {
        private readonly ICommitmentRepository _commitmentRepository;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IMappingRepository _mappingRepository;
        protected readonly IPromissoryNoteRepository _promissoryNoteRepository;
        protected readonly IPromissoryNoteService _promissoryNoteService;
        /// <summary>
        /// Key of the cache entry that holds every primary plan, read and filled only by
        /// GetCachedPrimaryPlans.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";
        /// <summary>
        /// Each collaborator is resolved once through the service provider extension getters and
        /// kept for the lifetime of this instance.
        /// </summary>
        public CommitmentService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _commitmentRepository = serviceProvider.GetCommitmentRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _mappingRepository = serviceProvider.GetMappingRepository();
            _promissoryNoteRepository = serviceProvider.GetPromissoryNoteRepository();
            _promissoryNoteService = serviceProvider.GetPromissoryNoteService();

        }
        /// <summary>
        /// A null request is rejected before anything is written. IsFree is not set here, and
        /// AddedDate uses local time, unlike the import, which uses UTC. The returned DTO is built
        /// from whatever the repository's Add returns.
        /// </summary>
        public async Task<CommitmentDTO> Create(BaseCommitmentRequest commitement)
        {
            if (commitement == null)
            {
                throw new KSAException(KSAExceptionCode.General.NullDataRecieved);
            }

            var com = await _commitmentRepository.Add(new Commitment()
            {
                PlanId = commitement.PlanId,
                NumberTier = commitement.NumberTier,
                NameEN = commitement.NameEN,
                NameAR = commitement.NameAR,
                CommitmentPeriod = commitement.CommitmentPeriod,
                CommitmentId = commitement.CommitmentId,
                AdditionalFees = commitement.AdditionalFees,
                CommitmentDetails = commitement.CommitmentDetails,
                CommitmentDetailsAR = commitement.CommitmentDetailsAR,
                AddedDate = DateTime.Now
            });
            return new CommitmentDTO(com);
        }
        /// <summary>
        /// A missing id raises CommitmentNotFound, so deleting the same id twice fails on the
        /// second call.
        /// </summary>
        public async Task Delete(int id)
        {
            var com = await _commitmentRepository.Find(id);
            if (com == null)
            {
                throw new KSAException(KSAExceptionCode.Commitment.CommitmentNotFound);
            }
            await _commitmentRepository.Delete(com);
        }

        public async Task<BaseListResponse<CommitmentGridView>> GetAll(CommitmentParameters parameters)
        {
            var commitmentsList = await _commitmentRepository.GetAll(parameters);
            return new BaseListResponse<CommitmentGridView>(commitmentsList);
        }

        /// <summary>
        /// "Id" is passed to the repository as the field the totals are computed over, using the
        /// same filter parameters as GetAll.
        /// </summary>
        public async Task<Entities.API.Models.Base.TotalsBase> GetCommitmentTotals(CommitmentParameters parameters)
        {
            return await _commitmentRepository.GetTotals<CommitmentParameters, Entities.API.Models.Base.TotalsBase>(parameters, "Id");
        }

        /// <summary>
        /// Overwrites the same fields that Create sets, leaves AddedDate and IsFree untouched, and
        /// stamps ModifiedDate with local time.
        /// </summary>
        public async Task Update(BaseCommitmentRequest commitement)
        {
            if (commitement == null)
            {
                throw new KSAException(KSAExceptionCode.General.NullDataRecieved);
            }

            // Every failure inside this block, including the CommitmentNotFound raised below,
            // reaches the caller as UpdateCommitmentFailed carrying the original message.
            try
            {
                var com = await _commitmentRepository.Find(commitement.Id);
                if (com == null)
                {
                    throw new KSAException(KSAExceptionCode.Commitment.CommitmentNotFound);
                }
                com.PlanId = commitement.PlanId;
                com.NameAR = commitement.NameAR;
                com.NameEN = commitement.NameEN;
                com.NumberTier = commitement.NumberTier;
                com.CommitmentId = commitement.CommitmentId;
                com.AdditionalFees = commitement.AdditionalFees;
                com.CommitmentDetails = commitement.CommitmentDetails;
                com.CommitmentDetailsAR = commitement.CommitmentDetailsAR; 
                com.ModifiedDate = DateTime.Now;
                com.CommitmentPeriod = commitement.CommitmentPeriod;
                await _commitmentRepository.Update(com);

            }
            catch (Exception ex)
            {
                throw new KSAException(KSAExceptionCode.Commitment.UpdateCommitmentFailed, ex.Message);
            }
        }

        public async Task<CommitmentGridView> Get(int id)
        {
            // Zero is treated as "no id supplied"; other values, negative ones included, go on to
            // the lookup.
            if (id == 0)
            {
                throw new KSAException(KSAExceptionCode.Commitment.CommitmentIdRequired);
            }

            var com = await _commitmentRepository.FindCommitmentView(id);

            return com ?? throw new KSAException(KSAExceptionCode.Commitment.CommitmentNotFound);
        }

        /// <summary>
        /// Returns null when msisdn is empty, clientId is null, or no commitment view is found. It
        /// throws when a promissory note has not reached UserSuccess, or when the order fallback
        /// has no order or no selected plan.
        /// </summary>
        public async Task<CommitmentView> GetCommitmentByMsisdnAndClientId(string msisdn, int? clientId, ServiceLanguage language, string otoOrderId = null)
        {
            if (!string.IsNullOrEmpty(msisdn) && clientId != null)
            {
                CommitmentGridView planCommitment = null;
                // An explicit otoOrderId selects that exact order; without one, the last paid SIM
                // order for this number and client is used.
                var order = otoOrderId != null ? await _orderRepository.GetByOtoOrderId(otoOrderId) : await _orderRepository.GetLastPaidSimOrder(msisdn, (int) clientId);
                // Adopting the found order's id scopes the promissory note lookup below to that
                // order whenever any order is known.
                otoOrderId = otoOrderId ?? order?.OtoOrderId;

                PromissoryNote promissoryNote;
                if (otoOrderId != null)
                {
                    // Promissory notes are looked up by the number with its country code removed.
                    promissoryNote = await _promissoryNoteRepository.GetPromissoryByMsisdnClientIdAndOrderId(msisdn.RemoveCountryCode(), clientId.Value, otoOrderId);
                }
                else
                {
                    promissoryNote = await _promissoryNoteRepository.GetPromissoryByMsisdnAndClientId(msisdn.RemoveCountryCode(), clientId.Value);
                }

                if (promissoryNote != null)
                {
                    // The stored status may be stale, so a non-success note is re-checked
                    // remotely, and the flow continues only if the live status is UserSuccess.
                    if (promissoryNote.Status != PromissoryNoteStatus.UserSuccess)
                    {
                        var promissoryNoteStatusResponse =  await _promissoryNoteService.CheckPromissoryNoteStatus(new PromissoryNoteStatusRequest(promissoryNote.ReferenceId));

                        if (promissoryNoteStatusResponse.Status != PromissoryNoteStatus.UserSuccess)
                        {
                            throw new KSAException(KSAExceptionCode.PromissoryNote.PreOrderPromissoryNoteStatusChanged);
                        }
                    }
                    
                   // The note's CommitmentId decides the commitment and takes priority over the
                   // order's plan.
                   planCommitment =  await _commitmentRepository.FindCommitmentView(promissoryNote.CommitmentId);
                }
                else
                {
                    // Without a note, the order must exist. If an explicit otoOrderId matched no
                    // order, this raises OrderNotFound.
                    if (order == null)
                    {
                        throw new KSAException(KSAExceptionCode.Order.OrderNotFound);
                    }

                    if (order.SelectedPlanId == null)
                    {
                        throw new KSAException(KSAExceptionCode.Plan.PlanNotFound);
                    }

                    // The fallback always picks the plan's Free number tier commitment.
                    planCommitment = await _commitmentRepository.GetClientPlan(order.SelectedPlanId.Value, NumberTiers.Free);


                }

                if (planCommitment != null)
                    return new CommitmentView(planCommitment, language);
            }
            return null;
        }

        /// <summary>
        /// Same note handling as GetCommitmentByMsisdnAndClientId, but tied to the given order and
        /// with no order fallback, so a missing note yields null.
        /// </summary>
        public async Task<CommitmentView> GetCommitmentPromissoryNote(string msisdn, int? clientId, string otoOrderId, ServiceLanguage language)
        {
            if (!string.IsNullOrEmpty(msisdn) && clientId != null)
            {
                CommitmentGridView planCommitment = null;

                var promissoryNote = await _promissoryNoteRepository.GetPromissoryByMsisdnClientIdAndOrderId(msisdn.RemoveCountryCode(), clientId.Value, otoOrderId);

                if (promissoryNote != null)
                {
                    if (promissoryNote.Status != PromissoryNoteStatus.UserSuccess)
                    {
                        var promissoryNoteStatusResponse = await _promissoryNoteService.CheckPromissoryNoteStatus(new PromissoryNoteStatusRequest(promissoryNote.ReferenceId));

                        if (promissoryNoteStatusResponse.Status != PromissoryNoteStatus.UserSuccess)
                        {
                            throw new KSAException(KSAExceptionCode.PromissoryNote.PreOrderPromissoryNoteStatusChanged);
                        }
                    }

                    planCommitment = await _commitmentRepository.FindCommitmentView(promissoryNote.CommitmentId);
                }

                if (planCommitment != null)
                    return new CommitmentView(planCommitment, language);
            }
            return null;
        }

        /// <summary>
        /// Does nothing if any commitment already exists, so it only seeds an empty table. Each row
        /// is saved as soon as it is read, so a failure partway keeps the rows already added.
        /// </summary>
        public async Task ImportFromExcel(IFormFile file)
        {
            var existingCommitments = await _commitmentRepository.GetAll();
            if(existingCommitments!= null && existingCommitments.Any())
            {
                return;
            }
            var result = new List<Commitment>();
            try
            {
                var extension = Path.GetExtension(file.FileName);
                // A GUID file name keeps concurrent uploads from overwriting each other in the
                // temp folder.
                var newFileName = Guid.NewGuid() + extension;
                var location = Path.Combine(Path.GetTempPath(), newFileName);
                using (var fileStream = File.Create(location))
                {
                    file.CopyTo(fileStream);
                }
                // rowno only marks the header. The first row is skipped and sets it to 2, and
                // every later row is processed.
                int rowno = 1;
                // Only the first worksheet is read. The rows are materialised into a list before
                // the temp file is deleted on the next line.
                var rows = XLWorkbook.OpenFromTemplate(location).Worksheets.First().Rows().ToList();
                File.Delete(location);

                foreach (var row in rows)
                {
                    {
                        if (rowno != 1)
                        {
                            // Column 1 holds the commitment id; the first data row with a blank id
                            // ends the import, and rows below it are ignored.
                            var planid = row.Cell(1).Value.ToString();
                            if (string.IsNullOrWhiteSpace(planid) || string.IsNullOrEmpty(planid))
                            {
                                break;
                            }
                            // Column 2 is both the tier source and the English and Arabic name. An
                            // unrecognised name throws and stops the import.
                            var numberTierCategory = GetNumberTier(row.Cell(2).Value.ToString());
                            var numberTier = await _mappingRepository.GetActiveNumberCategory(numberTierCategory);
                            // Column 7 must equal a primary plan's OfferingId; rows with no
                            // matching plan are skipped silently. The cached plan list is fetched
                            // once per row.
                            var primaryPlan = (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == row.Cell(7).Value.ToString()).FirstOrDefault();
                            if (primaryPlan != null)
                            {
                                // Column 3 must parse as an integer period, and column 5 equal to
                                // "1" marks the row free. The extra fee is the price of the active
                                // number category for the tier.
                                var commitment = new Commitment()
                                {
                                    CommitmentId = row.Cell(1).Value.ToString(),
                                    NameEN = row.Cell(2).Value.ToString(),
                                    NameAR = row.Cell(2).Value.ToString(),
                                    CommitmentPeriod = Convert.ToInt32(row.Cell(3).Value.ToString()),
                                    PlanId = primaryPlan.Id,
                                    IsFree = row.Cell(5).Value.ToString() == "1",
                                    NumberTier = numberTierCategory,
                                    AdditionalFees = numberTier.Price,
                                    AddedDate = DateTime.UtcNow
                                };
                                await _commitmentRepository.Add(commitment);
                                result.Add(commitment);
                            }
                        }
                        else
                        {
                            rowno = 2;
                        }
                    }
                }

                // Runs only after every row is read and works only on rows added in this call.
                await AddFreeCommitments(result);


            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. "Free Gold" maps to Free and
        /// "Gold" to Gold; "Standard" also maps to Economy. Matching is case-sensitive, so "gold"
        /// throws.
        /// </summary>
        private NumberTiers GetNumberTier(string name)
        {
            if (name.Contains("Free"))
                return NumberTiers.Free;
            if (name.Contains("Platinum"))
                return NumberTiers.Platinum;
            if (name.Contains("Diamond"))
                return NumberTiers.Diamond;
            if (name.Contains("Bronze"))
                return NumberTiers.Bronze;
            if (name.Contains("Gold"))
                return NumberTiers.Gold;
            if (name.Contains("Silver"))
                return NumberTiers.Silver;
            if (name.Contains("Economy") || name.Contains("Standard"))
                return NumberTiers.Economy;
            throw new Exception("Unknown Number Tier " + name);
        }

        /// <summary>
        /// Groups the imported rows by plan. A plan whose row count differs from the number of
        /// NumberTiers values minus one (None is excluded) gets one zero-fee free commitment for
        /// each non-None tier it has no row for.
        /// </summary>
        private async Task AddFreeCommitments(List<Commitment> existingCommitments)
        {
            var numberTiers = Enum.GetValues(typeof(NumberTiers)).Cast<NumberTiers>();
            var newCommitments = existingCommitments.GroupBy(x => x.PlanId).Select(c =>
                    new
                    {
                        PlanId = c.Key,
                        Commitments = c.ToList()
                    });

            foreach (var commitment in newCommitments)
            {
                // The count compare alone decides the skip. A plan with the right number of rows
                // is left alone even if one tier appears twice and another is absent.
                if (commitment.Commitments.Count() != numberTiers.Count() - 1)
                {
                    // Missing tiers copy the id, names and period of the plan's first row marked
                    // free.
                    var freeCommitment = commitment.Commitments.Where(x => x.IsFree).FirstOrDefault();
                    foreach (var numberTier in numberTiers)
                    {
                        if (numberTier != NumberTiers.None)
                        {
                            if (!commitment.Commitments.Any(x => x.NumberTier == numberTier))
                            {
                                await _commitmentRepository.Add(new Commitment()
                                {
                                    PlanId = commitment.PlanId,
                                    NumberTier = numberTier,
                                    AdditionalFees = 0,
                                    CommitmentId = freeCommitment.CommitmentId,
                                    NameEN = freeCommitment.NameEN,
                                    NameAR = freeCommitment.NameAR,
                                    CommitmentPeriod = freeCommitment.CommitmentPeriod,
                                    IsFree = true,
                                    AddedDate = DateTime.UtcNow
                                });
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// When CachingEnableFreeCache is set, the entry is dropped first, so every call reloads
        /// all primary plans from the repository.
        /// </summary>
        private async Task<IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cacheKey = CLIENT_PRIMARY_PLANS_KEY; 
            if (General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(cacheKey);
            }
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {

                // The entry lapses after the configured absolute number of days, or sooner if
                // unused for the sliding number of days.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }
    }
}
