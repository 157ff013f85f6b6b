/*
 * Blocks a request before its action runs unless the PortalApiKey header matches the configured
 * portal key; a missing header and a mismatch throw KSAException with different codes.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using TorroRex.Common.Configuration;
using TorroRex.Common.Exceptions;

namespace TorroRex.API.Attributes
{
    public class PortalEventKeyAttribute : ActionFilterAttribute
    {
        protected readonly IOptions<ConfigurationSettings> _config;

        /// <summary>
        /// Attribute arguments must be constants, so this filter is built through DI, such as via
        /// TypeFilter or ServiceFilter.
        /// </summary>
        public PortalEventKeyAttribute(IOptions<ConfigurationSettings> options)
        {
            _config = options;
        }

        private StringValues key;

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (context.HttpContext.Request.Headers.TryGetValue("PortalApiKey", out key))
            {
                if (!_config.Value.Portal.ApiKey.Equals((string)key))
                {
                    throw new KSAException(KSAExceptionCode.AdjustEventApiKeyInvalid);
                }
            }
            else
            {
                throw new KSAException(KSAExceptionCode.AdjustEventApiKeyMissing);
            }
        }
    }
}
