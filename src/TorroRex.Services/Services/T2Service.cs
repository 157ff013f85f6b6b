/*
 * Reads and sets a phone number's ads flag on an external call-registry endpoint, converting the
 * number to Saudi format before each request, with HTTP handling supplied by BaseT2Service.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.T2Models;
using TorroRex.Common.Extensions;
using System.Net.Http;
using TorroRex.Services.Base;

namespace TorroRex.Services.Services
{
    public class T2Service : BaseT2Service, Contracts.IT2Service
    {

        #region Public Methods

        public T2Service(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {

        }

        public async Task<EnableAdsResponse> CheckEnableAds(string phoneNumber)
        {
            phoneNumber = phoneNumber.ToSaudiNumber();

            // The converted number is placed directly into the query string, and this code does no
            // URL encoding.
            var uri = new StringBuilder($"call-registry-external?phoneNumber={phoneNumber}");

            var response = await SendGetAsync(uri.ToString());

            // The value from SendGetAsync becomes IsEnabled as it is.
            return new EnableAdsResponse()
            {
                IsEnabled = response
            };

        }

        public async Task<EnableAdsResponse> EnableAds(EnableAdsRequest enableAdsRequest, int clientId)
        {
            // This rewrites the caller's request object, so the converted number is both sent and
            // visible to the caller afterwards.
            enableAdsRequest.PhoneNumber = enableAdsRequest.PhoneNumber.ToSaudiNumber();

            // invoke t2 post method
            await SendPostAsync<EnableAdsRequest>(HttpMethod.Post, "call-registry-external", enableAdsRequest);

            // prepare response
            return new EnableAdsResponse()
            {
                IsEnabled = enableAdsRequest.Allow
            };
        }
        #endregion
    }
}
