/*
 * Records app events for the Adjust attribution service and keeps a log row for each. Device data
 * is held on the service instance: SetAdjustEventsTrackingData stores it, and NewLog copies it
 * into every log built afterwards. SubmitEvent and SubmitDREvent build a log, try to send it, then
 * store it with the outcome; CreatePendingEvent stores a log without sending, and
 * SubmitPendingEvent later finds it by event, client and order and sends it. EventsCallback
 * retries logs the repository reports as unsubmitted. Send sets IsSubmitted only on a successful
 * answer, so the stored row always shows whether Adjust accepted the event.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class AdjustService : BaseService, IAdjustService
    {
        private const string EVENT_URI = "event";
        private const string DATA_RESIDENCY_EVENT_URI = "dr/event";
        /// <summary>
        /// Sent as the currency with every event that carries revenue.
        /// </summary>
        private const string CURRENCY = "SAR";

        private readonly IAdjustEventRepository _adjustEventRepository;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILogger<AdjustService> _logger;

        /// <summary>
        /// Per-instance device data; calls that build or complete logs before
        /// SetAdjustEventsTrackingData find these null, and Send then keeps the event unsent.
        /// </summary>
        private DeviceType? _deviceType;
        private string _deviceAdsId;
        private string _deviceId;

        public AdjustService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _adjustEventRepository = serviceProvider.GetRequiredService<IAdjustEventRepository>();
            _httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
            _logger = serviceProvider.GetRequiredService<ILogger<AdjustService>>();
        }

        public void SetAdjustEventsTrackingData(DeviceType deviceType, string deviceAdsId, string deviceId)
        {
            _deviceType = deviceType;
            // Blank or whitespace ids become null so that the null checks in Send and
            // SubmitPendingEvent treat them as missing.
            _deviceAdsId = string.IsNullOrWhiteSpace(deviceAdsId) ? null : deviceAdsId;
            _deviceId = string.IsNullOrWhiteSpace(deviceId) ? null : deviceId;
        }

        public async Task<bool> SubmitEvent(AdjustEventParameters adjustEventDTO)
        {
            return await Submit(adjustEventDTO, false);
        }

        public async Task<bool> SubmitDREvent(AdjustEventParameters adjustEventDTO)
        {
            return await Submit(adjustEventDTO, true);
        }

        /// <summary>
        /// Stores the event with IsPending set and does not send it; SubmitPendingEvent sends it
        /// later. A null argument returns false and stores nothing.
        /// </summary>
        public async Task<bool> CreatePendingEvent(AdjustEventParameters adjustEventDTO)
        {
            if (adjustEventDTO == null)
                return false;

            var log = NewLog(adjustEventDTO, false);
            log.IsPending = true;
            await _adjustEventRepository.Add(log);
            return true;
        }

        public async Task<bool> SubmitPendingEvent(AdjustEvent adjustEvent, int clientId, string phoneNumber, int otoOrderId)
        {
            // Pending events are matched by the event name as text, the client and the order id.
            var log = await _adjustEventRepository.GetPendingEvent(adjustEvent.ToString(), clientId, otoOrderId);
            if (log == null)
            {
                _logger.LogInformation("No pending Adjust event {event} for client {clientId} and order {orderId}", adjustEvent, clientId, otoOrderId);
                return false;
            }

            log.IsPending = false;
            // The stored phone number is replaced only when a non-empty one is given.
            if (!string.IsNullOrEmpty(phoneNumber))
                log.Msisdn = phoneNumber;
            // The current caller's device data is used only when the stored log has none, so
            // device data saved at creation is not overwritten.
            if (log.DeviceAdsId == null && log.DeviceId == null)
            {
                log.DeviceType = _deviceType;
                log.DeviceAdsId = _deviceAdsId;
                log.DeviceId = _deviceId;
            }

            // Send runs before Update so that the saved row carries the IsSubmitted and
            // SubmissionDate that Send may set.
            await Send(log);
            await _adjustEventRepository.Update(log);
            return log.IsSubmitted;
        }

        public async Task<bool> SubmitPrimaryPlanEvent(PrimaryPlan primaryPlan, int clientId, string phoneNumber)
        {
            if (primaryPlan == null)
                return false;

            // Plan upgrades are reported with order id 0 and the plan price as revenue.
            return await SubmitEvent(new AdjustEventParameters(AdjustEvent.UpgradePlan, primaryPlan.PaymentType, primaryPlan.IsHybrid, clientId, 0, null, phoneNumber, (float)primaryPlan.Price, primaryPlan.OfferingId));
        }

        public async Task<bool> SubmitAddOnPlanEvent(SecondaryPlanGridView supplementaryPlan, int clientId, string phoneNumber)
        {
            if (supplementaryPlan == null)
                return false;

            return await SubmitEvent(new AdjustEventPurchasePlanParameters(AdjustEvent.PurchaseBundlePackAddOn, supplementaryPlan.PlanType, clientId, phoneNumber,
                (float)supplementaryPlan.Price, supplementaryPlan.OfferingName, supplementaryPlan.OfferingId));
        }

        /// <summary>
        /// Passes the paging totals through unchanged and maps each stored log to its DTO.
        /// </summary>
        public async Task<TotalsBase<AdjustEventDto>> GetAllEvents(AdjustEventsParameters adjustEventsParameters)
        {
            var events = await _adjustEventRepository.GetEvents(adjustEventsParameters);
            return new TotalsBase<AdjustEventDto>
            {
                Count = events.Count,
                PageCount = events.PageCount,
                Data = events.Data.Select(x => new AdjustEventDto(x)).ToList()
            };
        }

        public async Task EventsCallback(AdjustEventCallbackRequest adjustEventCallbackRequest)
        {
            // Each log is stored again after the attempt, whether or not Send succeeded, so a
            // failed retry keeps IsSubmitted false.
            foreach (var log in await _adjustEventRepository.GetUnsubmittedEvents(adjustEventCallbackRequest))
            {
                await Send(log);
                await _adjustEventRepository.Update(log);
            }
        }

        private async Task<bool> Submit(AdjustEventParameters adjustEventDTO, bool dataResidency)
        {
            if (adjustEventDTO == null)
                return false;

            var log = NewLog(adjustEventDTO, dataResidency);
            await Send(log);
            // The log is added after Send, so a rejected or unsendable event is still stored, with
            // IsSubmitted false.
            await _adjustEventRepository.Add(log);
            return log.IsSubmitted;
        }

        private AdjustEventLog NewLog(AdjustEventParameters parameters, bool dataResidency)
        {
            // Revenue is converted from float to decimal and stays null when absent; the callback
            // parameters are stored as JSON text; the creation time is local time, which Send
            // converts to Unix seconds.
            return new AdjustEventLog
            {
                Event = parameters.Event.ToString(),
                ClientId = parameters.ClientId,
                OrderId = parameters.OrderId,
                Msisdn = parameters.Msisdn,
                Revenue = parameters.Revenue.HasValue ? (decimal)parameters.Revenue.Value : null,
                Parameters = JsonSerializer.Serialize(parameters.CallbackParameters),
                DeviceType = _deviceType,
                DeviceAdsId = _deviceAdsId,
                DeviceId = _deviceId,
                IsDataResidency = dataResidency,
                CreationDate = DateTime.Now
            };
        }

        // Adjust's server-to-server event call; an event without device data cannot be attributed, so it is only kept.
        private async Task Send(AdjustEventLog log)
        {
            if (log.DeviceAdsId == null && log.DeviceId == null)
            {
                _logger.LogInformation("Adjust event {event} kept without device data", log.Event);
                return;
            }

            try
            {
                // created_at_unix comes from a local DateTime.Now, and DateTimeOffset applies the
                // local offset, so the seconds count is the true UTC instant.
                var form = new Dictionary<string, string>
                {
                    { "s2s", "1" },
                    { "event_token", log.Event },
                    { "created_at_unix", new DateTimeOffset(log.CreationDate).ToUnixTimeSeconds().ToString() },
                    { "callback_params", log.Parameters }
                };
                if (log.Revenue.HasValue)
                {
                    // Invariant culture keeps a dot as the decimal separator, so 49.99 is sent as
                    // 49.99 and never as 49,99 on a server with a different locale.
                    form["revenue"] = log.Revenue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    form["currency"] = CURRENCY;
                }
                if (log.DeviceAdsId != null)
                    form[log.DeviceType == DeviceType.IOS ? "idfa" : "gps_adid"] = log.DeviceAdsId;
                if (log.DeviceId != null)
                    form[log.DeviceType == DeviceType.IOS ? "idfv" : "android_id"] = log.DeviceId;

                var client = _httpClientFactory.CreateClient();
                // Events submitted through SubmitDREvent go to the data-residency path, all others
                // to the plain event path.
                var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(_config.Adjust.BaseUrl), log.IsDataResidency ? DATA_RESIDENCY_EVENT_URI : EVENT_URI))
                {
                    Content = new FormUrlEncodedContent(form)
                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _config.Adjust.BearerToken);

                var response = await client.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();
                // A refused event is only logged; IsSubmitted stays false so the stored row can be
                // retried.
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogError("Adjust refused event {event}: {status} {content}", log.Event, response.StatusCode, content);
                    return;
                }

                log.IsSubmitted = true;
                log.SubmissionDate = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so the caller still stores the log, with
                // IsSubmitted false.
                _logger.LogError(ex, "Error submitting Adjust event {event}", log.Event);
            }
        }
    }
}
