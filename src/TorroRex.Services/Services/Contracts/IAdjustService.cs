using System.Threading.Tasks;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.PlanModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts
{
    public interface IAdjustService
    {
        Task<bool> SubmitEvent(AdjustEventParameters adjustEventDTO);

        Task<bool> SubmitDREvent(AdjustEventParameters adjustEventDTO);

        Task<bool> CreatePendingEvent(AdjustEventParameters adjustEventDTO);

        Task<bool> SubmitPendingEvent(
            AdjustEvent adjustEvent,
            int clientId,
            string phoneNumber,
            int otoOrderId);

        Task<bool> SubmitPrimaryPlanEvent(
            PrimaryPlan primaryPlan,
            int clientId,
            string phoneNumber);

        Task<bool> SubmitAddOnPlanEvent(
            SecondaryPlanGridView supplementaryPlan,
            int clientId,
            string phoneNumber);

        /// <summary>
        /// This method calls adjust Get events API
        /// https://help.adjust.com/en/article/get-events-api
        /// </summary>
        /// <param name="adjustEventsParameters">
        /// Request used to get Adjust events between 2 dates with optional adjustToken</param>
        /// <returns>
        /// limit is the number of events returned in this call 
        /// next_page_params is to get next page, pass the value to adjustToken
        /// event Adjust event 
        /// if event hasToken is false, you will get the value from property detail 
        /// if event hasToken is true then, please call EventsCallback method with adjustToken to get events from Adjust
        /// action is Callback in this case, event Adjust Event
        /// </returns>
        Task<TotalsBase<AdjustEventDto>> GetAllEvents(AdjustEventsParameters adjustEventsParameters);
        Task EventsCallback(AdjustEventCallbackRequest adjustEventCallbackRequest);
        void SetAdjustEventsTrackingData(DeviceType deviceType, string deviceAdsId, string deviceId);
    }
}
