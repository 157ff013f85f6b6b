/*
 * Resolves app pages to stored deep link URLs and records deep link visits. GetUrl splits an
 * optional trailing parameter off the page name, looks the normalized name up in the URL
 * repository and appends the parameter to the stored URL. DeepLinkingLog optionally reports the
 * visit to Adjust, then always writes a log row.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.DeepLinking;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class DeepLinkingService : BaseService, IDeepLinkingService
    {
        readonly IDeepLinkingUrlRepository _deepLinkingRepository;
        readonly IAdjustService _adjustService;
        readonly IDeepLinkingLogRepository _deepLinkingLog;

        public DeepLinkingService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _deepLinkingRepository = serviceProvider.GetDeepLinkingUrlRepository();
            _adjustService = serviceProvider.GetAdjustService();
            _deepLinkingLog = serviceProvider.GetDeepLinkingLogRepository();
        }
        public async Task<DeepLinkingUrlResponse> GetUrl(string page)
        {
            if (string.IsNullOrEmpty(page))
            {
                throw new KSAException(KSAExceptionCode.General.RequestNull);
            }

            string param = string.Empty;

            // Only the first two segments are used: "offers/42" gives page "offers" and param
            // "42", while "a/b/c" drops "c".
            if (page.Contains('/') && page.Split('/').Length >= 2)
            {
                var completePage = page.Split('/');
                page = completePage[0];
                param = completePage[1];
            }

            // The lookup key is lowercased, then stripped of surrounding whitespace and then of
            // leading or trailing dots, so " Offers." matches "offers".
            var urlPage = await _deepLinkingRepository.GetByPage(page.ToLower().Trim().Trim('.'));

            if (urlPage is null)
            {
                throw new KSAException(KSAExceptionCode.DeepLinking.UrlNullOrEmpty);
            }

            // A trailing slash such as "offers/" leaves param empty, so the stored URL is returned
            // unchanged.
            if (!string.IsNullOrEmpty(param))
            {
                urlPage.Url = urlPage.Url + "/" + param;
            }

            return new DeepLinkingUrlResponse(urlPage);
        }

        public async Task DeepLinkingLog(DeepLinkingLogRequest request, int clientId)
        {
            // The Adjust event is skipped when the config flag disables it; if the event is sent
            // and SubmitEvent throws, the log row below is not written.
            if (!_config.DisabledServices.IsDeeplinkingLogDisabled)
            {
                await _adjustService.SubmitEvent(new AdjustEventDeepLinkingParameters(AdjustEvent.DeepLinking, clientId,
                           msisdn: request.Msisdn,
                           page: request.Page,
                           url: request.Url));
            }

            await _deepLinkingLog.Add(new DeepLinkingLog
            {
                CreationDate = DateTime.Now,
                ClientId = clientId,
                Msisdn = request.Msisdn,
                URL = request.Url,
                Page = request.Page
            });
        }
    }
}
