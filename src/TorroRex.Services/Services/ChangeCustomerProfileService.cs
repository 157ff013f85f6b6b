/*
 * Posts a customer profile change, built by HuaweiMessageBuilder from the given CustomerInfo, to
 * the CustomerServices endpoint through the inherited Post helper. It overrides the base
 * return-code check so that a success code or a no-data-modified code is accepted.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models.XMLResponses.Common;
using TorroRex.Entities.Database.Models.XMLResponses.CustomerServices;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class ChangeCustomerProfileService : BaseHuaweiService, IChangeCustomerProfileService
    {
        #region Core methods

        /// <summary>
        /// This return code is accepted, so a request that changed nothing is not handled as a
        /// failure by this check.
        /// </summary>
        private const string NoDataModified = "1211000215";
        private const string SUCCESS_CODE = "0000"; 
        public ChangeCustomerProfileService(IServiceProvider serviceProvider, IHttpContextAccessor httpContextAccessor) :
            base(serviceProvider, httpContextAccessor)
        {

        }

        public async Task<ChangeCustProfileRspMsg> ChangeCustomerInfo(CustomerInfo customerInfo)
        {
            return await Post<ChangeCustProfile_Rsp, ChangeCustProfileRspMsg>(
                "apiaccess/CustomerServices/CustomerServices",
                HuaweiMessageBuilder.ChangeCustomerProfile(customerInfo), "2", false, false, false);
        }

        /// <summary>
        /// Casts the response to BaseResponseMessage to read its header, and passes any code other
        /// than the two constants to the base check; for example, "0000" returns without calling
        /// it.
        /// </summary>
        protected override void ValidateReturnCode <P>(P response)
        {
            var huaweiResponse = response as BaseResponseMessage;
            if (huaweiResponse.RspHeader.ReturnCode != ChangeCustomerProfileService.SUCCESS_CODE && 
                huaweiResponse.RspHeader.ReturnCode != ChangeCustomerProfileService.NoDataModified)
                base.ValidateReturnCode<P>(response);
        }
        #endregion
    }
}
