/*
 * Service whose constructor hands the service provider to BaseService and takes the third-party
 * error repository from that same provider, keeping it for the service's lifetime.
 */
using System;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class ThirdPartyErrorService : BaseService, IThirdPartyErrorService
    {
        private readonly IThirdPartyErrorRepository _thirdPartyErrorRepository;

        public ThirdPartyErrorService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _thirdPartyErrorRepository = serviceProvider.GetThirdPartyErrorRepository();
        }
    }
}
