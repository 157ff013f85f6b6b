/*
 * Answers bill and usage questions for a subscriber number by posting messages to remote billing
 * and account endpoints and turning the replies into response DTOs. Bill history, due balance and
 * bill details all go through QueryInvoice; bill details also fetch call detail records and sum
 * their charges per service type. QueryBillHistoryFile finds or stores the account id, then
 * downloads the bill PDF. GetSimUsage checks that the caller may see the number, then groups call
 * detail records by service type into data, call and SMS totals, plus a per-record log for
 * eligible callers. Incoming requests have the country code stripped in place, so the caller's
 * request object is changed.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.SimUsageModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.XMLResponses;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Services.Contracts.Semati;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BillingServices = TorroRex.Entities.Database.Models.BillingServices;
using XMLBilling = TorroRex.Entities.Database.Models.XMLResponses.BillingServices;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Builds on a base service that supplies Post, _memoryCache and _logger, which the methods
    /// below use for remote calls, plan caching and error logging.
    /// </summary>
    public class BillingHuaweiService : BaseHuaweiService, IBillingHuaweiService
    {
        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IServiceTypeRepository _serviceTypeRepository;
        private readonly IPDFAttachmentService _pdfAttachmentService;
        private readonly IClientMsisdnRepository _clientMsisdnRepository;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IClientRepository _clientRepository;
        private readonly IIndividualService _individualService;
        private readonly IAccountHuaweiService _accountHuaweiService;
        private readonly IAdjustService _adjustService;
        private readonly IClientService _clientService;
        private readonly ISecondaryLineService _secondaryLineService;

        /// <summary>
        /// Service-type ids that CalculateTotals and GetLog compare against call detail records to
        /// choose a usage bucket. The national SMS and national calls sets each accept two ids, and
        /// every other bucket accepts exactly one.
        /// </summary>
        private readonly int InternetAccessServiceType = 31;
        private readonly int RoamingInternetAccessServiceType = 33;
        private readonly int[] NationalSMSServiceType = new int[] { 21, 22 };
        private readonly int InternationalSMSServiceType = 24;
        private readonly int RoamingSMSServiceType = 28;
        private readonly int[] NationalCallsServiceType = new int[] { 10, 11 };
        private readonly int InternationalCallsServiceType = 13;
        private readonly int RoamingCallsServiceType = 15;

        /// <summary>
        /// One fixed key shared by every caller, so the whole primary plan list is cached once
        /// rather than per client or per number.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";

        public BillingHuaweiService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            // Every dependency is resolved from the provider through extension methods when the
            // service is constructed, not injected one by one.
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _serviceTypeRepository = serviceProvider.GetServiceTypeRepository();
            _clientMsisdnRepository = serviceProvider.GetClientMsisdnRepository();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _pdfAttachmentService = serviceProvider.GetPDFAttachmentService();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _clientRepository = serviceProvider.GetClientRepository();
            _accountHuaweiService = serviceProvider.GetAccountHuaweiService();
            _individualService = serviceProvider.GetIndividualSematiService();
            _adjustService = serviceProvider.GetAdjustService();
            _clientService = serviceProvider.GetClientService();
            _secondaryLineService = serviceProvider.GetSecondaryLineService();
        }

        /// <summary>
        /// Queries invoices for the number, then submits a ViewedInvoiceHistory event. The event is
        /// only sent after the query returns, so a failed query sends no event.
        /// </summary>
        public async Task<BillHistoryResponseDTO> QueryBillHistory(QueryInvoiceRequest request)
        {
            var response = await QueryInvoice(request);
            // build settings dictionary
            Dictionary<SettingsType, string> settings = await _globalSettingsService.GetSettings();
            // A null ClientId is sent as 0, and the number is sent without its country code.
            await _adjustService.SubmitEvent(new AdjustEventParameters(AdjustEvent.ViewedInvoiceHistory, PaymentType.MonthlyBill, false, request.ClientId.GetValueOrDefault(), 0, false, request.PhoneNumber.RemoveCountryCode(), null, null));
            // The global settings and the minimum partial bill amount are passed on so the DTO can
            // apply them when it sorts and shapes the invoices.
            return new BillHistoryResponseDTO(response, settings, General.MinPartialBillAmount);
        }

        /// <summary>
        /// Returns the open amount and invoice number of last month's pending bill, or zero and no
        /// invoice number when no such bill is found. request.PaymentType must have a value,
        /// because .Value is read without a check.
        /// </summary>
        public async Task<DueBalanceDTO> QueryDueBalance(UnbilledAmountRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.MissingArgument);
            }
            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();
            // Moves back to the 1st of the current month, then one month further. For example, on
            // the 15th, AddDays(-14) gives the 1st, and AddMonths(-1) gives the 1st of the
            // previous month. The result is formatted as yyyyMMdd followed by six literal zeros.
            string lastMonth = DateTime.UtcNow.AddDays(-DateTime.UtcNow.Day + 1).AddMonths(-1).ToString("yyyyMMdd000000");
            Dictionary<SettingsType, string> settings = await _globalSettingsService.GetSettings();
            // The DTO is built with lastMonth and returned even when no pending bills exist, in
            // which case it keeps its default balance.
            DueBalanceDTO request1 = new DueBalanceDTO(lastMonth);
            QueryInvoiceRequest request2 = new QueryInvoiceRequest(request.PhoneNumber, request.PaymentType.Value);
            // Goes through QueryBillHistory, so this call also submits the invoice-history event.
            BillHistoryResponseDTO response = await QueryBillHistory(request2);
            List<InvoiceInfoDTO> orderedBills = response?.PendingBills?.OrderByDescending(x => x?.GenerateDate)?.ToList();
            if (orderedBills != null && orderedBills.Any())
            {
                // Only the first six characters of lastMonth, year and month, are compared as a
                // prefix of BillCycleId. Because the list is sorted by newest GenerateDate first,
                // the newest matching bill wins when there are several.
                InvoiceInfoDTO lastMonthInvoice = orderedBills.Where(x => x.BillCycleId.StartsWith(lastMonth.Substring(0, 6))).FirstOrDefault();
                request1.DueBalance = lastMonthInvoice?.OpenAmount ?? 0M;
                request1.InvoiceNumber = lastMonthInvoice?.InvoiceNumber;
            }
            return request1;
        }

        /// <summary>
        /// Finds the invoice for request.BillCycleId among the pending bills, then the paid bills.
        /// It then groups that cycle's call detail records into one charge line per service type.
        /// An empty DTO is returned when either the invoice or the records are missing.
        /// </summary>
        public async Task<BillDetailsResponseDTO> QueryBillDetails(QueryCDRRequest request, ServiceLanguage language)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.MissingArgument);
            }
            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();
            // build settings dictionary
            Dictionary<SettingsType, string> settings = await _globalSettingsService.GetSettings();

            // The lookup always uses FixedBill, whatever payment type the caller has.
            QueryInvoiceRequest queryInvoiceRequest = new QueryInvoiceRequest();
            queryInvoiceRequest.PaymentType = PaymentType.FixedBill;
            queryInvoiceRequest.PhoneNumber = request.PhoneNumber;
            BillHistoryResponseDTO response = await QueryBillHistory(queryInvoiceRequest);
            // Pending bills are searched first, so if a cycle id appears in both lists, the
            // pending entry is the one used.
            InvoiceInfoDTO invoiceInfo = response?.PendingBills?.Where(x => x?.BillCycleId == request.BillCycleId)?.FirstOrDefault();
            if (invoiceInfo == null)
            {
                invoiceInfo = response?.PaidBills?.Where(x => x?.BillCycleId == request.BillCycleId)?.FirstOrDefault();
            }
            
            if (invoiceInfo == null)
            {
                return new BillDetailsResponseDTO();
            }

            // The records are only requested after the invoice is known to exist. This skips a
            // remote call for cycles that have no invoice.
            List<QueryCDRResponseDTO> cdrResponse = await QueryCDR(request);

            if (cdrResponse == null)
            {
                return new BillDetailsResponseDTO();
            }

            // Sums TotalChargeAmount.Amount across all records with the same ServiceType. It then
            // converts the total with the VatRate setting, so settings must contain a VatRate
            // entry or the indexer throws.
            var records = cdrResponse.GroupBy(x => x.ServiceType).Select(x => new { serviceType = x.FirstOrDefault().ServiceType, amount = Convert.ToDecimal(x.Sum(a => a.TotalChargeAmount.Amount)).ConvertHuaweiPrice(settings[SettingsType.VatRate]) })
                .ToList();

            List<ServiceDTO> services = new List<ServiceDTO>();

            foreach (var record in records)
            {
                // Each record group costs one repository lookup, so the number of lookups grows
                // with the number of distinct service types.
                var serviceType = await _serviceTypeRepository.GetByTypeId(record.serviceType);
                services.Add(new ServiceDTO(serviceType, record.amount, settings, language));
            }

            return new BillDetailsResponseDTO()
            {
                ServiceCharges = services,
            }.Set(x =>
            {
                x.PaidDate = invoiceInfo?.PaidDate;
                x.DueDate = invoiceInfo?.DueDate;
                x.GenerateDate = invoiceInfo?.GenerateDate;
                x.InvoiceAmount = invoiceInfo?.InvoiceAmount ?? 0.00M;
                x.OpenAmount = invoiceInfo?.OpenAmount ?? 0.00M;
                // Tax is always zero here, whatever VatRate was applied to the charge lines above.
                x.Tax = 0.00M;
            })?.Set(x => x.ServiceCharges = x.ServiceCharges
                .OrderBy(a => a?.Category)
                .ToList());
        }


        /// <summary>
        /// Rejects a null request, strips the country code, and posts the invoice query message to
        /// the billing endpoint.
        /// </summary>
        private async Task<XMLBilling.QueryInvoiceRspMsg> QueryInvoice(QueryInvoiceRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.MissingArgument);
            }
            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();
            return await Post<XMLBilling.QueryInvoice_Rsp, XMLBilling.QueryInvoiceRspMsg>("apiaccess/BillingServices/BillingServices",
                HuaweiMessageBuilder.QueryInvoiceMessage(request), "2");
        }

        /// <summary>
        /// When no MSISDN is given, the caller's own number is used. Any other number must pass the
        /// ownership check, or Client.InvalidMsisdn is thrown before any usage data is read.
        /// </summary>
        public async Task<SimUsageResponse> GetSimUsage(SimUsageFilterRequest request, int clientId, int? primaryClientId)
        {
            string userPhoneNumber = await _clientService.GetPhoneNumber(clientId);
            if (string.IsNullOrEmpty(request.MSISDN))
            {
                request.MSISDN = userPhoneNumber;
            } else 
            {
                bool validMsisdn = await ValidatePhoneNumberOwnership(request.MSISDN, userPhoneNumber, clientId, primaryClientId);
                if (!validMsisdn)
                {
                    throw new KSAException(KSAExceptionCode.Client.InvalidMsisdn);
                }
            }

            // The MSISDN type is worked out from the number without its country code. It decides
            // both the fair-usage line and whether a log is built.
            SimUsageResponse simUsage = new SimUsageResponse()
            {
                MSISDN = request.MSISDN,
                MsisdnType = _individualService.GetMsisdnType(request.MSISDN.RemoveCountryCode())
            };

            await _adjustService.SubmitEvent(new AdjustEventParameters(AdjustEvent.ViewedSimUsage, PaymentType.FixedBill, false, clientId, 0, false, request.MSISDN.RemoveCountryCode(), null, null));

            // The fair-usage text is set before the records are queried, so it appears even when
            // the number has no records.
            if (await ShowFUP(simUsage.MsisdnType, request.MSISDN))
            {
                simUsage.Data.FairUsagePolicy = $"{General.FUPInGBPerDay} GB/day";
            }

            // This call also strips the country code from request.MSISDN in place.
            List<QueryCDRResponseDTO> cdrResponse = await QueryCDR(request);

            if (cdrResponse == null)
            {
                // With no records, the response carries only the number, its type and, where
                // applicable, the fair-usage text, and every total stays at its initial value.
                return simUsage;
            }

            // Groups records by their ServiceType string. An empty type becomes 0, which matches
            // no bucket in CalculateTotals. The unit is taken from the first record in each group,
            // so all records in a group are assumed to share it.
            List<ServiceTypeUsage> services = cdrResponse.GroupBy(x => x.ServiceType).Select(x => new ServiceTypeUsage()
            {
                ServiceType = !String.IsNullOrEmpty(x.FirstOrDefault()
                .ServiceType) ? Convert.ToInt32(x.FirstOrDefault()
                .ServiceType) : 0,
                TotalUsage = x.Sum(a => a.VolumeInfo.ActualVolume),
                MeasurementUnit = x.FirstOrDefault().VolumeInfo.MeasureUnit,
            })
            .ToList();

            CalculateTotals(services, ref simUsage);

            // The log is only built for non-corporate numbers when ShowLog allows it. ShowLog runs
            // first and throws if the client is missing.
            if (await ShowLog(clientId, primaryClientId) && simUsage.MsisdnType != IndividualServiceMsisdnType.Corporate)
            {
                GetLog(cdrResponse, ref simUsage);
            }

            return simUsage;
        }

        /// <summary>
        /// Looks up the client by number. If the client has no account id yet, the id is fetched
        /// and saved, so later calls skip that remote query. The id is then used to ask for the
        /// cycle's bill file.
        /// </summary>
        public async Task<BillFileResponse> QueryBillHistoryFile(BillFileRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.MissingArgument);
            }

            Client client = await _clientMsisdnRepository.GetClientByPhoneNumber(request.Msisdn.RemoveCountryCode());

            if (String.IsNullOrEmpty(client.HuaweiAccountId))
            {
                AccountInformationDTO accountInformation = await _accountHuaweiService.QueryAccountInformation(request.Msisdn.RemoveCountryCode());
                client.HuaweiAccountId = accountInformation.AccountKey;
                await _clientRepository.Update(client);
            }

            QueryHistoryBillFileRequest queryHistoryBillFileRequest = new QueryHistoryBillFileRequest
            {
                AccountId = client.HuaweiAccountId,
                BillCycleId = request.BillCycleId,
            };

            // Only the first file in the list is used. A missing list or an empty list both lead
            // to a null BillFilePath rather than an error.
            var billFile = (await QueryBillFile(queryHistoryBillFileRequest)).HistoryBillFileList?.FirstOrDefault();

            string billFilePath = billFile != null ? await _pdfAttachmentService.DownloadPdfFile(billFile.OsmsFileName, billFile.OsmsFilePath) : null;

            return new BillFileResponse() { BillFilePath = billFilePath };
        }


        /// <summary>
        /// Public overload for usage filters. It changes request.MSISDN in place and returns null,
        /// not an empty list, when the reply holds no records, so callers must check for null.
        /// </summary>
        public async Task<List<QueryCDRResponseDTO>> QueryCDR(SimUsageFilterRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.MissingArgument);
            }
            request.MSISDN = request.MSISDN.RemoveCountryCode();
            BillingServices.QueryCDRRspMsg response = await Post<BillingServices.QueryCDR_Rsp, BillingServices.QueryCDRRspMsg>("apiaccess/BillingServices/BillingServices",
                HuaweiMessageBuilder.QueryCDRMessage(request), "2");

            if (response.CDRInfo == null || !response.CDRInfo.Any())
            {
                return null;
            }

            return response.CDRInfo.Select(x => new QueryCDRResponseDTO(x))
                .ToList();
        }

        /// <summary>
        /// Overload for bill-cycle requests. It passes the cdr flag through to Post as an extra
        /// argument and, like the public overload, returns null when there are no records.
        /// </summary>
        private async Task<List<QueryCDRResponseDTO>> QueryCDR(QueryCDRRequest request, bool cdr = false)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.MissingArgument);
            }

            request.PhoneNumber = request.PhoneNumber.RemoveCountryCode();

            BillingServices.QueryCDRRspMsg response = await Post<BillingServices.QueryCDR_Rsp, BillingServices.QueryCDRRspMsg>("apiaccess/BillingServices/BillingServices",
                HuaweiMessageBuilder.QueryCDRMessage(request), "2", cdr);

            if (response.CDRInfo == null || !response.CDRInfo.Any())
            {
                return null;
            }

            return response.CDRInfo.Select(x => new QueryCDRResponseDTO(x))
                .ToList();
        }

        /// <summary>
        /// Unlike the two billing queries, the bill-file query is posted to the account services
        /// endpoint.
        /// </summary>
        private async Task<XMLBilling.QueryHistoryBillFileRspMsg> QueryBillFile(QueryHistoryBillFileRequest request)
        {
            if (request == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.MissingArgument);
            }

            return await Post<XMLBilling.QueryHistoryBillFile_Rsp, XMLBilling.QueryHistoryBillFileRspMsg>("apiaccess/AccountServices/AccountServices",
                HuaweiMessageBuilder.QueryHistoryBillFileMesage(request), "2");
        }

        /// <summary>
        /// Throws Client.NotFound when the client does not exist. Otherwise it returns true when
        /// primaryClientId is given and equals the loaded client's Id, or when no primaryClientId
        /// is given and the loaded Id equals currentClientId.
        /// </summary>
        private async Task<bool> ShowLog(int currentClientId, int? primaryClientId)
        {
            Client currentClient = await _clientRepository.Get(currentClientId);

            if (currentClient == null)
            {
                throw new KSAException(KSAExceptionCode.Client.NotFound);
            }

            return ((primaryClientId.HasValue && currentClient.Id == primaryClientId.Value) ||
                (!primaryClientId.HasValue && currentClient.Id == currentClientId));
        }

        /// <summary>
        /// Corporate numbers always get the fair-usage line. For other numbers, the result is the
        /// HasUnlimitedData flag of the cached plan whose OfferingId matches the purchased primary
        /// offering. It returns false when there is no offering, no matching plan, or the query
        /// throws.
        /// </summary>
        public async Task<bool> ShowFUP(IndividualServiceMsisdnType type, string msisdn)
        {
            if (type == IndividualServiceMsisdnType.Corporate)
            {
                return true;
            }

            string clientPrimaryPlansCacheKey = CLIENT_PRIMARY_PLANS_KEY;
            // When this flag is on, the entry is removed before every lookup, so GetOrCreateAsync
            // reloads all plans from the repository on each call.
            if (General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(clientPrimaryPlansCacheKey);
            }

            IEnumerable<PrimaryPlan> primaryPlans =
                await _memoryCache.GetOrCreateAsync(clientPrimaryPlansCacheKey, async entry =>
                {
                    // The entry expires after a fixed number of days, and earlier if it goes
                    // unread for the sliding window. Both lengths are read from General.
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(General.cachingAbsoluteExpirationRelativeToNowDays);
                    entry.SetSlidingExpiration(TimeSpan.FromDays(General.cachingSlidingExpirationDays));
                    return await _primaryPlanRepository.GetAll();
                });

            // Errors from the offering query are logged and swallowed, so a failed lookup hides
            // the fair-usage line instead of failing the whole usage request.
            try
            {
                var purchasedPrimaryPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(msisdn);
                if (purchasedPrimaryPlan != null)
                {
                    var primaryPlan = primaryPlans
                        .Where(p => p.OfferingId == purchasedPrimaryPlan.OfferingId)
                        .FirstOrDefault();

                    if (primaryPlan != null)
                    {
                        return primaryPlan.HasUnlimitedData;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error while trying to query purchasedPrimarPlan @SimUsage/ShowFUP", ex);
            }

            return false;
        }

        /// <summary>
        /// Adds each grouped service into exactly one bucket; the continue after every match stops
        /// a service from being counted twice. Services that match no rule, for example a data type
        /// with a different unit, are dropped. The grand totals are recomputed from the buckets at
        /// the end.
        /// </summary>
        private void CalculateTotals(List<ServiceTypeUsage> services, ref SimUsageResponse simUsage)
        {
            foreach (var service in services)
            {
                if (service.ServiceType == InternetAccessServiceType && service.MeasurementUnit == 1106)
                {
                    // Divides by 2^30 and rounds to two decimals per service group before adding.
                    // For example, 1610612736 gives 1.5, so a figure already rounded is what gets
                    // added up.
                    simUsage.Data.LocalUsageInGB += Math.Round(service.TotalUsage / 1073741824.0, 2);// to convert to GB
                    continue;
                }

                if (service.ServiceType == RoamingInternetAccessServiceType && service.MeasurementUnit == 1106)
                {
                    simUsage.Data.RoamingUsageInGB += Math.Round(service.TotalUsage / 1073741824.0, 2);// to convert to GB
                    continue;
                }

                if (NationalCallsServiceType.Contains(service.ServiceType) && service.MeasurementUnit == 1003)
                {
                    // Rounds up per started block of 60. For example, a total of 61 adds 2 and a
                    // total of 120 adds 2, and this rounding is applied to the whole group, not to
                    // each record.
                    simUsage.Calls.Local.TotalUsage += Math.Ceiling(service.TotalUsage / 60.0);
                    continue;
                }

                if (service.ServiceType == InternationalCallsServiceType && service.MeasurementUnit == 1003)
                {
                    simUsage.Calls.International.TotalUsage += Math.Ceiling(service.TotalUsage / 60.0);
                    continue;
                }

                if (service.ServiceType == RoamingCallsServiceType && service.MeasurementUnit == 1003)
                {
                    simUsage.Calls.Roaming.TotalUsage += Math.Ceiling(service.TotalUsage / 60.0);
                    continue;
                }

                // The SMS buckets do not check the measurement unit, so any unit for these service
                // types is counted as it stands.
                if (InternationalSMSServiceType == service.ServiceType)
                {
                    simUsage.SMS.International.TotalUsage += service.TotalUsage;
                    continue;
                }

                if (NationalSMSServiceType.Contains(service.ServiceType))
                {
                    simUsage.SMS.Local.TotalUsage += service.TotalUsage;
                    continue;
                }

                if (RoamingSMSServiceType == service.ServiceType)
                {
                    simUsage.SMS.Roaming.TotalUsage += service.TotalUsage;
                    continue;
                }
            }
            simUsage.Calls.TotalUsage = simUsage.Calls.International.TotalUsage + simUsage.Calls.Local.TotalUsage + simUsage.Calls.Roaming.TotalUsage;
            simUsage.SMS.TotalUsage = simUsage.SMS.International.TotalUsage + simUsage.SMS.Local.TotalUsage + simUsage.SMS.Roaming.TotalUsage;
            // SocialMediaUsageInGB is not set in this method, so it adds whatever value it already
            // holds.
            simUsage.Data.TotalUsageInGB = simUsage.Data.LocalUsageInGB + simUsage.Data.RoamingUsageInGB + simUsage.Data.SocialMediaUsageInGB;
        }

        /// <summary>
        /// Adds one entry per record to the matching call or SMS log, keeping the order of the
        /// records. The service-type sets do not overlap, so a record lands in at most one log.
        /// Records with an empty service type are skipped, and a non-numeric one makes
        /// Convert.ToInt32 throw.
        /// </summary>
        private void GetLog(List<QueryCDRResponseDTO> cdrResponse, ref SimUsageResponse simUsage)
        {
            foreach (var record in cdrResponse)
            {
                if (!String.IsNullOrEmpty(record.ServiceType))
                {
                    int currentServiceType = Convert.ToInt32(record.ServiceType);
                    if (NationalCallsServiceType.Contains(currentServiceType))
                    {
                        // Each entry holds the other party's number and the start time as a
                        // 12-hour clock time with AM/PM; the date is dropped.
                        simUsage.Calls.Local.Log.Add(new UsageDetails()
                        {
                            Id = record.OtherServiceNum,
                            Time = ConversionHelper.ConvertHuaweiDateToDateTime(record.StartTime.ToString()).ToString("hh:mm tt"),
                        });
                    }

                    if (currentServiceType == InternationalCallsServiceType)
                    {
                        simUsage.Calls.International.Log.Add(new UsageDetails()
                        {
                            Id = record.OtherServiceNum,
                            Time = ConversionHelper.ConvertHuaweiDateToDateTime(record.StartTime.ToString()).ToString("hh:mm tt"),
                        });
                    }

                    if (currentServiceType == RoamingCallsServiceType)
                    {
                        simUsage.Calls.Roaming.Log.Add(new UsageDetails()
                        {
                            Id = record.OtherServiceNum,
                            Time = ConversionHelper.ConvertHuaweiDateToDateTime(record.StartTime.ToString()).ToString("hh:mm tt"),
                        });
                    }

                    if (NationalSMSServiceType.Contains(currentServiceType))
                    {
                        simUsage.SMS.Local.Log.Add(new UsageDetails()
                        {
                            Id = record.OtherServiceNum,
                            Time = ConversionHelper.ConvertHuaweiDateToDateTime(record.StartTime.ToString()).ToString("hh:mm tt"),
                        });
                    }

                    if (currentServiceType == InternationalSMSServiceType)
                    {
                        simUsage.SMS.International.Log.Add(new UsageDetails()
                        {
                            Id = record.OtherServiceNum,
                            Time = ConversionHelper.ConvertHuaweiDateToDateTime(record.StartTime.ToString()).ToString("hh:mm tt"),
                        });
                    }

                    if (currentServiceType == RoamingSMSServiceType)
                    {
                        simUsage.SMS.Roaming.Log.Add(new UsageDetails()
                        {
                            Id = record.OtherServiceNum,
                            Time = ConversionHelper.ConvertHuaweiDateToDateTime(record.StartTime.ToString()).ToString("hh:mm tt"),
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Checks in order, stopping at the first match: the caller's own number, the client's
        /// MSISDN list, the client's secondary lines, the primary client's secondary lines, and
        /// finally the primary client's MSISDN list. Numbers are compared without the country code
        /// only in the first check.
        /// </summary>
        private async Task<bool> ValidatePhoneNumberOwnership(string msisdn, string userPhoneNumber, int clientId, int? primaryClientId)
        {
            if (msisdn.RemoveCountryCode() == userPhoneNumber.RemoveCountryCode()) 
            {
                return true;
            }

            bool phoneNumberFoundInMsisdnList = await _clientService.ValidateMsisdnWithClientId(clientId, msisdn);

            if (phoneNumberFoundInMsisdnList) {
                return true;
            }

            SecondaryLine secondaryLine = await _secondaryLineService.GetByMsisdn(clientId, msisdn);

            // The primary client's lines are only searched when the client has no matching line
            // and a primary client id exists. Without a primary id, the result is simply whether
            // the client's own secondary line was found.
            if (secondaryLine == null && primaryClientId != null) {
                secondaryLine = await _secondaryLineService.GetByMsisdn(primaryClientId.GetValueOrDefault(), msisdn);
                
                if (secondaryLine == null) {
                    // Reached only when neither the client nor the primary has a matching
                    // secondary line, so the primary's MSISDN list is the last check.
                    return await _clientService.ValidateMsisdnWithClientId(primaryClientId, msisdn);
                }
            } 
            return secondaryLine != null;
        }
    }
}
