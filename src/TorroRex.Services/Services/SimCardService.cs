/*
 * Checks whether the given SIM card details exist in the SIM card repository and reports the
 * result as a status object. The repository is resolved from the service provider when the service
 * is constructed. The check has only two outcomes: it throws a KSAException or returns a status
 * marked as existing. Callers therefore never receive a negative status and must handle the
 * exception instead.
 */
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;
using TorroRex.Services.Helpers;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using ITHS = TorroRex.Services.Services.Contracts;
using Microsoft.Extensions.Caching.Memory;
using System.Net.Http;
using TorroRex.Common.Enums;
using Microsoft.Extensions.Logging.Abstractions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.SubscriberServices;

namespace TorroRex.Services.Services
{
    public class SimCardService : BaseService, ISimCardService
    {
        private readonly ISimCardRepository _simCardRepository;

        public SimCardService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _simCardRepository = serviceProvider.GetSimCardRepository();
        }

        /// <summary>
        /// this function check SimCard Info, if not found throw 
        /// </summary>
        /// <param name="simCard"></param>
        /// <returns></returns>
        public async Task<SimCardStatus> IsExistSimCardInfo(SimCardInfoModel simCard)
        {
            // A null lookup result is the only failure path. Any non-null record, whatever its
            // contents, yields IsExist = true.
            if (await _simCardRepository.GetSimCardInfo(simCard) == null)
                throw new KSAException(KSAExceptionCode.SimCardInfo);
            else return new SimCardStatus
            {
                IsExist = true,
            };
        }
    }
}
