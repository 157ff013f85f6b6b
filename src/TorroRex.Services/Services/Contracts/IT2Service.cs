/*
 * Contract for checking and enabling ads for a phone number.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.T2Models;
using System.Net.Http;

namespace TorroRex.Services.Services.Contracts
{
    public interface IT2Service
    {
        Task<EnableAdsResponse> CheckEnableAds(string phoneNumber);
        /// <summary>
        /// Enabling also records the client id.
        /// </summary>
        Task<EnableAdsResponse> EnableAds(EnableAdsRequest enableAdsRequest, int clientId);
    }
}
