/*
 * Looks up customer information on the Huawei customer services endpoint, either by service number
 * or by a nationality ID with its nationality type. Both paths check their key input, build a
 * request message through HuaweiMessageBuilder and post it through the base class. The reply
 * message is then wrapped in a CustomerInformationDTO.
 */
using Microsoft.AspNetCore.Http;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.CustomerServices;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class CustomerHuaweiService : BaseHuaweiService, ICustomerHuaweiService
    {
        public CustomerHuaweiService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
        }

        /// <summary>
        /// Returns the raw reply message, which the service-number overload below wraps; a null or
        /// empty number throws NoServiceNumber before any request is sent.
        /// </summary>
        public async Task<QueryCustInfoRspMsg> QueryCustomerInfoBase(string serviceNumber)
        {
            if (string.IsNullOrEmpty(serviceNumber))
            {
                throw new KSAException(KSAExceptionCode.Client.NoServiceNumber);
            }

            var requestResult = await Post<QueryCustomerInformation_Rsp, QueryCustInfoRspMsg>(
                  "apiaccess/CustomerServices/CustomerServices",
                  HuaweiMessageBuilder.CustomerInformationMessage(serviceNumber), "2");

            return requestResult;
        }
        public async Task<CustomerInformationDTO> QueryCustomerInformation(string serviceNumber)
        {
            var queryCustomerInformation = await QueryCustomerInfoBase(serviceNumber);
            return new CustomerInformationDTO(queryCustomerInformation);
        }

        public async Task<CustomerInformationDTO> QueryCustomerInformation(string nationalityId, Nationality nationality)
        {
            if (string.IsNullOrEmpty(nationalityId))
            {
                throw new KSAException(KSAExceptionCode.Client.NationalityNotFound);
            }

            var result = await Post<QueryCustomerInformation_Rsp, QueryCustInfoRspMsg>(
                  "apiaccess/CustomerServices/CustomerServices",
                  HuaweiMessageBuilder.CustomerInformationMessage(
                    nationalityId, nationality, _config.Huawei.EncryptionKey), "2");

            return new CustomerInformationDTO(result);
        }

    }
}
