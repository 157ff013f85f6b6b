/*
 * Holds the dependencies that derived services share. Each constructor stores the service provider
 * and resolves a logger factory and ConfigurationSettings from it, and some constructors also keep
 * a memory cache and an HTTP context accessor. The many protected properties are aliases that read
 * the same few fields, so every name gives the same logger, settings object and cache. A random
 * gate helper lets derived services admit only part of their calls.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Configuration;

namespace TorroRex.Services.Base
{
    public abstract class BaseService
    {
        protected readonly IServiceProvider _services;
        protected readonly ILogger _logger;
        protected readonly ConfigurationSettings _config;
        /// <summary>
        /// Stays null when the chosen constructor takes no IMemoryCache, so services built that way
        /// must not use the cache aliases.
        /// </summary>
        protected readonly IMemoryCache _cache;
        protected readonly IHttpContextAccessor _httpContextAccessor;
        protected IMemoryCache _memoryCache => _cache;
        protected ConfigurationSettings _appSettings => _config;
        protected ConfigurationSettings _configuration => _config;
        protected ILogger _log => _logger;
        protected ConfigurationSettings AppSettings => _config;
        protected ConfigurationSettings appSettings => _config;
        protected IMemoryCache memoryCache => _cache;
        protected ILogger logger => _logger;
        protected ConfigurationSettings _configurationService => _config;
        protected ConfigurationSettings _serviceOption => _config;

        public BaseService(IServiceProvider serviceProvider)
        {
            _services = serviceProvider;
            // GetType() gives the runtime subclass, so the log category is the concrete service
            // and not BaseService. GetService returns null when no ILoggerFactory is registered,
            // so the factory must be registered before any service is built.
            _logger = _services.GetService<ILoggerFactory>().CreateLogger(GetType());
            _config = _services.GetService<ConfigurationSettings>();
        }

        public BaseService(IServiceProvider serviceProvider, IMemoryCache memoryCache)
        {
            _services = serviceProvider;
            _logger = _services.GetService<ILoggerFactory>().CreateLogger(GetType());
            _config = _services.GetService<ConfigurationSettings>();
            _cache = memoryCache;
        }

        public BaseService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor)
        {
            _services = serviceProvider;
            _logger = _services.GetService<ILoggerFactory>().CreateLogger(GetType());
            _config = _services.GetService<ConfigurationSettings>();
            _httpContextAccessor = httpContextAccessor;
        }

        public BaseService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor)
        {
            _services = serviceProvider;
            _logger = _services.GetService<ILoggerFactory>().CreateLogger(GetType());
            _config = _services.GetService<ConfigurationSettings>();
            _cache = memoryCache;
            _httpContextAccessor = httpContextAccessor;
        }

        protected bool GatewayValidationAccess(int gatewayPercentageAccess)
        {
            var randomNumber = new Random();
            var gatewayAccessCheck = randomNumber.Next(1, 11);
            // Next excludes its upper bound, so the draw is 1 to 10. With a value of 3, draws 1 to
            // 3 pass, which is about 30 percent of calls. A value of 0 never passes because the
            // draw is at least 1. Values of 10 or -1 always pass through the range checks alone.
            return gatewayPercentageAccess < 0 || gatewayPercentageAccess > 9 ||
                   gatewayAccessCheck <= gatewayPercentageAccess;
        }

        protected ILogger Logger => _logger;

        protected ILogger _Logger => _logger;

        protected GeneralSettings General => _config.General;

        protected PdfConfigSettings PdfConfig => _config.PdfConfig;
    }
}
