/*
 * Holds a country code repository resolved from the service provider and passes the provider and
 * memory cache to the base service; it defines no operations of its own.
 */
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;

namespace TorroRex.Services.Services
{
    public class CountryCodeService : BaseService, ICountryCodeService
    {
        readonly ICountryCodeRepository _countryCodeRepository;

        public CountryCodeService(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _countryCodeRepository = serviceProvider.GetCountryCodeRepository();
        }
    }
}
