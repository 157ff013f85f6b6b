/*
 * Fetches the video list from VideoAPIPaths.All with a bearer token from configuration and keeps
 * only videos whose pictures are active and have a non-empty URI. The paging fields are copied
 * from the upstream response, while total is recounted from the filtered list.
 */
using Google.Apis.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using TorroRex.Common.Configuration;
using TorroRex.Entities.API.Models.VideoAPI;
using TorroRex.Entities.Constants;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using TorroRex.Common.Exceptions;

namespace TorroRex.Services.Services
{
    public class VideoAPIService : IVideoAPIService
    {
        private readonly HttpClient httpClient;
        private readonly ConfigurationSettings _config;

        /// <summary>
        /// Configuration is resolved once here, but the token is read on each request, so it only
        /// has to be present by the first call.
        /// </summary>
        public VideoAPIService(IServiceProvider serviceProvider)
        {
            httpClient = new HttpClient();
            _config = (serviceProvider.GetService<ConfigurationSettings>());
        }

        public async Task<VimeoVideosResponse> GetVideos()
        {
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(VideoAPIPaths.All)
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _config.VimeoConfig.token);
            var response = await httpClient.SendAsync(request).ConfigureAwait(false);

            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // Parse the JSON response into a VimeoVideosResponse object
            var vimeoResponse = NewtonsoftJsonSerializer.Instance.Deserialize<VimeoVideosResponse>(responseContent);

            // For example, if the upstream page holds 25 videos and 3 have inactive pictures or an
            // empty URI, data holds 22 and total becomes 22, while page and per_page still
            // describe the upstream page.
            var filteredValues = vimeoResponse.data.Where(r => r.pictures.active && !CollectionUtilities.IsNullOrEmpty(r.pictures.uri)).ToList();

            var videosResponse = new VimeoVideosResponse()
            {
                total = filteredValues.Count,
                page = vimeoResponse.page,
                per_page = vimeoResponse.per_page,
                paging = vimeoResponse.paging,
                data = filteredValues
            };

            return videosResponse;
        }
    }
}
